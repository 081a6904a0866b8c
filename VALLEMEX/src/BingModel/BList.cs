/*
 * Wraps a list of BImg wallpaper entries in one Images property.
 */
using System.Collections.Generic;

namespace BingModel
{
    public class BList
    {
        public List<BImg> Images { get; set; }
    }
}
