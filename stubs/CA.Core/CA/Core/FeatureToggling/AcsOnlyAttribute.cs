// Stand-in for the maker's CA.Core library: AcsOnlyAttribute, written from its callers (marks a type only the ACS product uses).
using System;

namespace CA.Core.FeatureToggling
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class AcsOnlyAttribute : Attribute
    {
    }
}
