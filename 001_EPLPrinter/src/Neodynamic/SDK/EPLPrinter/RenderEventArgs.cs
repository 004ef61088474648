using System;

namespace Neodynamic.SDK.EPLPrinter
{
    /// <summary>
    /// Specifies the formats to save bitmap when using render to file or stream
    /// </summary>    
    public enum RenderOutputFormat
    {
        /// <summary>PNG</summary>
        PNG,

        /// <summary>JPG</summary>
        JPG,

        /// <summary>PDF</summary>
        PDF,

        /// <summary>PCX</summary>
        PCX,

        /// <summary>GRF compressed</summary>
        GRF,

        /// <summary>EPL</summary>
        EPL,

        /// <summary>FP</summary>
        FP,

        /// <summary>NV</summary>
        NV,

        /// <summary>PCL</summary>
        PCL
    };


    /// <summary>
    /// Specifies the rotation to apply when using render to buffer
    /// </summary>
    public enum RenderOutputRotation
    {
        /// <summary>None</summary>
        None,

        /// <summary>Rot90Clockwise</summary>
        Rot90Clockwise,

        /// <summary>Rot180</summary>
        Rot180,

        /// <summary>Rot270Clockwise</summary>
        Rot270Clockwise
    }



    /// <summary>
    /// Represents rendering event data.
    /// </summary>
    public class RenderEventArgs : EventArgs
    {
        private byte[] _aBuffer;

        /// <summary>
        /// Gets or sets the buffer that contains the rendered barcode, shape, image or EPL Command.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                return _aBuffer;
            }
            set
            {
                // The array is stored by reference, so later changes the caller makes to it are
                // visible through this property.
                _aBuffer = value;
            }
        }
    }


    /// <summary>
    /// Represents rendering event handler.
    /// </summary>
    public delegate void RenderEventHandler(object sender, RenderEventArgs e);
}
