// Stand-in for SharePoint, the host program that loads web parts, which can't run here:
// only what src/PelnoTro.cs uses.
using System;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        public static SPFarm Local { get; } = new SPFarm();
        public Version BuildVersion { get; } = new Version(16, 0);
    }
}

namespace Microsoft.SharePoint.WebControls
{
    // The web part imports this namespace; one type makes it exist.
    public class SPControl { }
}
