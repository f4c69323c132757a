/*
 * Declares a COM interface for masks placed over video time. CreateMask takes a masking effect and
 * returns an int. The other two methods take that int back as maskId, to say whether the mask has
 * an end point and to place it at a timestamp.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace AxisImageProcessorLib
{
    /// <summary>
    /// The interface is IUnknown-based, so the native side binds members by their position and they
    /// must not be reordered.
    /// </summary>
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    [Guid( "3AD80FA5-0296-4F49-9ED1-A43DB32A4189" )]
    [ComImport]
    public interface IRedactionController
    {
        [DispId( 1 )]
        int BackgroundMaskEffect {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
            get ;
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
            [param : In]
            set ;
        }
        
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
        int CreateMask(
            [In]
            int maskingEffect 
            );
        
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
        void SetMaskHasEndPoint(
            [In]
            int maskId,
        
            [In]
            int hasEndPoint 
            );
        
        /// <summary>
        /// The four floats go in the order positionX, positionY, sizeX, sizeY, and swapping any two
        /// still compiles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.InternalCall )]
        void AddOrReplaceKeyFrame(
            [In]
            int maskId,
        
            [In]
            long timeStamp,
        
            [In]
            float positionX,
        
            [In]
            float positionY,
        
            [In]
            float sizeX,
        
            [In]
            float sizeY 
            );
    };
}
