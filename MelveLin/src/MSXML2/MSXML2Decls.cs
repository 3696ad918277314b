/*
 * COM interop declarations for two MSXML SAX interfaces: an error handler that receives error,
 * fatal-error and warning callbacks, and the locator passed with each callback to report the parse
 * position. TypeIdentifier marks them as embedded interop types, matched by GUID. DispId
 * attributes route each call to its COM dispatch member, not to a managed body.
 */
namespace MSXML2
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("D963D3FE-173C-4862-9095-B92F66995F52")]
    public interface IVBSAXErrorHandler
    {
        /// <summary>
        /// strErrorMessage is marshalled in and out as a BSTR by reference, so the handler sees the
        /// message and any change it makes is passed back. nErrorCode is the parser's numeric code.
        /// </summary>
        [DispId(0x53b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void error([In, MarshalAs(UnmanagedType.Interface)] IVBSAXLocator oLocator, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string strErrorMessage, [In] int nErrorCode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x53c)]
        void fatalError([In, MarshalAs(UnmanagedType.Interface)] IVBSAXLocator oLocator, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string strErrorMessage, [In] int nErrorCode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x53d)]
        void ignorableWarning([In, MarshalAs(UnmanagedType.Interface)] IVBSAXLocator oLocator, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string strErrorMessage, [In] int nErrorCode);
    }

    [ComImport, Guid("796E7AC5-5AA2-4EFF-ACAD-3FAAF01A3288"), TypeIdentifier]
    public interface IVBSAXLocator
    {
        /// <summary>
        /// Column and line of the current parse event in the input.
        /// </summary>
        [DispId(0x521)]
        int columnNumber { [DispId(0x521), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x522)]
        int lineNumber { [DispId(0x522), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x523)]
        string publicId { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x523)] get; }
    }
}
