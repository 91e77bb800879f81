/*
 * Declares managed views of COM dual interfaces for a sheet-set object model, so .NET code can
 * call it through runtime COM interop. Control starts at IAcSmSheetSetMgr, which hands out an
 * IAcSmEnumDatabase. Each AcSmDatabase then yields its file name, its sheet set and its lock
 * calls. Sheet sets and subsets hand out an IAcSmEnumComponent, whose Next walks their components.
 * Objects implementing IAcSmEvents are attached with Register, and the int cookie it returns is
 * what that object's Unregister takes back. Each Guid must equal the COM interface ID, and
 * TypeIdentifier lets these interfaces match same-GUID interfaces declared in other assemblies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ACSMCOMPONENTS24Lib
{
    /// <summary>
    /// A cast from a COM object to IAcSmDatabase is resolved through QueryInterface by this Guid,
    /// so changing it makes that cast fail.
    /// </summary>
    [ComImport]
    [Guid("D36738FC-9364-43E9-BE78-865E87B32661")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmDatabase : IAcSmComponent
    {
        /// <summary>
        /// MarshalAs Interface wraps the returned COM pointer in a runtime callable wrapper typed
        /// as AcSmDatabase.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmDatabase GetDatabase();

        /// <summary>
        /// The marshaler converts the returned BSTR into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmSheetSet GetSheetSet();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void LockDb([In][MarshalAs(UnmanagedType.IUnknown)] object pObject);

        /// <summary>
        /// Omitting bCommit passes true, so a call with one argument sends a commit flag of true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockDb([In][MarshalAs(UnmanagedType.IUnknown)] object pObject, [In] bool bCommit = true);

        [MethodImpl(MethodImplOptions.InternalCall)]
        AcSmLockStatus GetLockStatus();

        /// <summary>
        /// The returned cookie is the only value Unregister accepts to detach this handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Register([In][MarshalAs(UnmanagedType.Interface)] IAcSmEvents eventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Unregister([In] int cookie);
    }

    [ComImport]
    [Guid("18509CA0-169A-4554-B954-96179381382E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmEnumComponent
    {
        /// <summary>
        /// This enumerator is forward-only; unlike IAcSmEnumDatabase it has no Reset, so walking
        /// the components again needs a new enumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAcSmComponent Next();
    }

    [ComImport]
    [Guid("05F995EC-1FE5-4876-8581-EF49A9CEE7BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmEnumDatabase
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmDatabase Next();

        /// <summary>
        /// Reset lets the same database enumerator be walked again from its start.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Reset();
    }

    [ComImport]
    [Guid("281DC0F8-F04D-42AE-8889-C7F2A8F18101")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmEvents
    {
        /// <summary>
        /// Managed code implements this callback, and the COM side calls it with an event code and
        /// a component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnChanged([In] AcSmEvent eventcode, [In][MarshalAs(UnmanagedType.Interface)] IAcSmPersist comp);
    }

    [ComImport]
    [Guid("1A9F1E7F-3134-4B11-AB65-9CA5730EF89B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmPersist
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTypeName();
    }

    [ComImport]
    [Guid("85AF8C40-BF76-4966-917A-B34739C5FFF3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmSheetSet : IAcSmSubset
    {
        /// <summary>
        /// These members share their names with IAcSmSubset members and hide them in C#, so calls
        /// made through an IAcSmSheetSet reference bind to these declarations.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmDatabase GetDatabase();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAcSmEnumComponent GetSheetEnumerator();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmSheetSelSets GetSheetSelSets();

        [MethodImpl(MethodImplOptions.InternalCall)]
        int Register([In][MarshalAs(UnmanagedType.Interface)] IAcSmEvents eventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Unregister([In] int cookie);
    }

    [ComImport]
    [Guid("FF31D373-6F52-4E66-AFA3-2547DA803079")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmSheetSetMgr
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Register([In][MarshalAs(UnmanagedType.Interface)] IAcSmEvents eventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Unregister([In] int cookie);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAcSmEnumDatabase GetDatabaseEnumerator();
    }

    [ComImport]
    [Guid("3E020B92-D315-43CF-8CC2-101739158782")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeIdentifier]
    public interface IAcSmSubset : IAcSmComponent
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAcSmEnumComponent GetSheetEnumerator();

        /// <summary>
        /// Both the component to add and beforeComp are marshaled as COM interface pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void InsertComponent([In][MarshalAs(UnmanagedType.Interface)] IAcSmComponent newSheet, [In][MarshalAs(UnmanagedType.Interface)] IAcSmComponent beforeComp);

        /// <summary>
        /// Takes a layout reference and returns an AcSmSheet wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        AcSmSheet ImportSheet([In][MarshalAs(UnmanagedType.Interface)] AcSmAcDbLayoutReference pLayoutRef);
    }
}
