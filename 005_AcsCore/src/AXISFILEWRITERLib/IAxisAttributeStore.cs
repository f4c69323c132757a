/*
 * Declares a COM interface whose single method stores a value under a name. The name is passed as
 * a BSTR and the value as a VARIANT.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace AXISFILEWRITERLib
{
    [Guid( "1F8EDE17-8782-45F3-9F29-EA2C7349B5DF" )]
    [ComImport]
    public interface IAxisAttributeStore
    {
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
        [DispId( 2 )]
        void Set( 
            [In]
            [MarshalAs( UnmanagedType.BStr )]
            string AttributeName,
        
            [In]
            [MarshalAs( UnmanagedType.Struct )]
            object AttributeValue 
            );
    };
}
