/*
 * Declares local COM definitions of the Windows Script Host shell and shortcut interfaces, so code
 * can make .lnk files without referencing an interop assembly. Calls go through IDispatch, and
 * each member is resolved by its DispId rather than by its position in the interface. The usual
 * sequence is to call IWshShell.CreateShortcut with the link path, cast the returned object to
 * IWshShortcut, set its properties, and call Save.
 */
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// TypeIdentifier together with the Guid marks this as an embedded type that the runtime
    /// matches by GUID, so the Guid must stay exactly as written for casts from the COM object to
    /// succeed.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IWshShell
    {

        /// <summary>
        /// DispId 1002 has to match the WSH method. The returned IDispatch object is the shortcut
        /// for PathLink, and no file is written until Save is called on it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1002)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object CreateShortcut([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PathLink);

    }

    /// <summary>
    /// DefaultMember names FullName, which matches DispId 0, the dispatch default property.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Reflection.DefaultMember("FullName")]
    [System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IWshShortcut
    {

        /// <summary>
        /// FullName has only a getter, so the full link path can be read here but not changed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        string FullName
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Arguments is the command-line text passed to TargetPath when the shortcut runs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1000)]
        string Arguments
        {
            [System.Runtime.InteropServices.DispIdAttribute(1000)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1000)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispIdAttribute(1001)]
        string Description
        {
            [System.Runtime.InteropServices.DispIdAttribute(1001)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1001)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// IconLocation takes a path and an icon index separated by a comma, such as "app.exe,0".
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1003)]
        string IconLocation
        {
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispIdAttribute(1005)]
        string TargetPath
        {
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispIdAttribute(1007)]
        string WorkingDirectory
        {
            [System.Runtime.InteropServices.DispIdAttribute(1007)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1007)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Save writes every property set so far to the path given to CreateShortcut, and property
        /// changes made without calling Save never reach the disk.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2001)]
        void Save();

    }
}
