// Stand-in for the maker's CA.Core library: HasAttribute, written from its callers.
using System;

namespace CA.Core.Reflection
{
    public static class TypeExtensions
    {
        public static bool HasAttribute(this Type type, Type attributeType) => Attribute.IsDefined(type, attributeType);
    }
}
