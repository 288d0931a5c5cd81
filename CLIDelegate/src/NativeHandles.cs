using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native jump list; only its address is handled here.
/// </summary>
public struct CJumpList
{
}

namespace ATL
{
    /// <summary>
    /// The native known-destinations object; only its address is handled here.
    /// </summary>
    public struct CKnownDestinations
    {
    }
}

internal partial class AtlComHandle
{
    /// <summary>
    /// Takes ownership of t, releasing the pointer held before.
    /// </summary>
    public unsafe void Attach(ATL.CKnownDestinations* t)
    {
        if (t == null)
            return;
        Release();
        _ptr = t;
    }

    public unsafe void Release()
    {
        if (_ptr == null)
            return;
        Marshal.FreeHGlobal((IntPtr)_ptr);
        _ptr = null;
    }
}

public partial class JumpListHandle
{
    /// <summary>
    /// Takes ownership of t, releasing the pointer held before.
    /// </summary>
    public unsafe void Attach(CJumpList* t)
    {
        if (t == null)
            return;
        Release();
        _ptr = t;
    }

    public unsafe void Release()
    {
        if (_ptr == null)
            return;
        Marshal.FreeHGlobal((IntPtr)_ptr);
        _ptr = null;
    }
}
