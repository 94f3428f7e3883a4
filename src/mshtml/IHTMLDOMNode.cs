/*
 * COM interop declaration of part of the MSHTML DOM node interface, bound by its GUID. childNodes
 * is marshalled as an IDispatch object, and removeChild takes and returns interface pointers, each
 * call routed by its listed dispatch ID.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, TypeIdentifier, Guid("3050F5DA-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLDOMNode
    {
        [DispId(-2147417063)]
        object childNodes { [DispId(-2147417063), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(-2147417060), MethodImpl(MethodImplOptions.InternalCall)]
        IHTMLDOMNode removeChild([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);
    }
}
