using System.Linq;

using Foundation;
using AppKit;
using System.Net.Sockets;
using VirtualEPLPrinterCore;

namespace VirtualEPLPrinterMacOS
{
    /// <summary>
    /// The registered name must match the class name used in the storyboard or xib, or the
    /// controller will not load.
    /// </summary>
    [Register("ViewController")]
    public class ViewController : NSViewController
    {
        #region Constructors

        protected ViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
            // This constructor is required if the view controller is loaded from a xib or a storyboard.
            // Do not put any initialization here, use ViewDidLoad instead.
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Only calls the base; the view gets no extra setup here.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
        }

        /// <summary>
        /// Passes through to the base unchanged; no view updates happen when the represented object
        /// is set.
        /// </summary>
        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
