/*
 * Declares a late-bound COM view of a Windows Script Host shortcut object, so callers can set its
 * description and target path through IDispatch and then call Save to persist it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, DefaultMember("FullName"), TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        string Description
        {
            // Getter and setter share dispatch ID 1001, so they map to one COM property.
            [DispId(1001)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1001)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string TargetPath
        {
            // Same pattern: ID 1005 names the single TargetPath property for both accessors.
            [DispId(1005)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1005)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        // The function that actually saves the shortcut
        [DispId(2001)]
        void Save();
    }
}
