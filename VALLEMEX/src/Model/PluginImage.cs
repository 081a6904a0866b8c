/*
 * Holds one image address as a settable Uri.
 */
using System;

namespace VALLEMEX.Model
{
    public class PluginImage
    {
        public Uri Url { get; set; }
    }
}
