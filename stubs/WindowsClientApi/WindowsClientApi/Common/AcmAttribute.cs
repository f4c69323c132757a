// Stand-in for the maker's WindowsClientApi library: AcmAttribute, written from its callers (marks a contract the ACM server hosts).
using System;

namespace WindowsClientApi.Common
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class AcmAttribute : Attribute
    {
    }
}
