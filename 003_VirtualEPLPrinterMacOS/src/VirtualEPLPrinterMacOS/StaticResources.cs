/*
 * Collects embedded web resources in a list, each added with a file name, a content type and its
 * data as Base64 text; the stylesheet text comes from a static string and is Base64-encoded so it
 * matches the inline icon.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace VirtualEPLPrinterMacOS {
    internal partial class StaticResources {
        /// <summary>
        /// Each instance builds its own list in the constructor, with the icon first and then the
        /// stylesheet.
        /// </summary>
        internal List<SR> Contents = new List<SR>();
        internal static string CSS_HIQ;
        public StaticResources() {
            this.Contents.Add(new("favicon.ico", "image/png", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAABHNCSVQICAgIfAhkiAAAAAlwSFlzAAAOwwAADsMBx2+oZAAAAB90RVh0U29mdHdhcmUATWFjcm9tZWRpYSBGaXJld29ya3MgOLVo0ngAAAAWdEVYdENyZWF0aW9uIFRpbWUAMDMvMjgvMjXSHRB/AAABIUlEQVQ4jc2TPYrCUBSFP32CpAi8VEIKm2wgYKcpZgNBbLIEdzKLcAt2gdnA6Nj5wFnATZHG0gevUMEwU/kgEAZ0YJhT3R/u4ZwDt7darb74BfqPHnyMx7wuFnyORs8RvE8mNFHE23T6HMGLMajTiXy3A2DwKMGsrpnVte8HAFmWEcexH5ZlyXw+9/12u+V4PFIUBfv9nqqq/K4PEMcxYRgiIogIt9sNrTUAl8uFPM9RSqG1JoqiliKfgXMOYwzGGJqmAUBE2Gw2AIRh2GnJZ6C1ZrlcYq1lvV4DkKYpaZoCYK39meB6vVKWJefz2S+dc4gIh8Oh87hl4Y4gCHwtIi1Ld6Vaa5RSbQXD4ZCiKAC8hS4kSUKSJD6v3p//wv8j+AYU7GyWQHkP6wAAAABJRU5ErkJggg=="));
            // CSS_HIQ must be assigned before construction, because Encoding.UTF8.GetBytes throws
            // ArgumentNullException on null and the constructor would then fail after adding only
            // the icon.
            this.Contents.Add(new("hiq.min.css", "text/css", Convert.ToBase64String(Encoding.UTF8.GetBytes(CSS_HIQ))));
        }
    }
}
