// Stand-in for the maker's SPS.Utility.Reflection.RTMVersionAttribute: the release version sent to the update service.
using System;

namespace SPS.Utility.Reflection
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class RTMVersionAttribute : Attribute
    {
        public RTMVersionAttribute(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
