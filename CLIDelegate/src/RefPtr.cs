/*
 * Two handle classes each own one raw native pointer, which is null at construction. op_Assign
 * hands a new pointer to Attach, and the implicit operator lends out the current one. Release runs
 * from Dispose or, when Dispose is never called, from the finalizer.
 */
using System;

internal partial class AtlComHandle : IDisposable
{
	private unsafe ATL.CKnownDestinations* _ptr;
	public unsafe AtlComHandle()
	{
		_ptr = null;
	}
	~AtlComHandle()
	{
		Release();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public unsafe AtlComHandle op_Assign(ATL.CKnownDestinations* t)
	{
		Attach(t);
		return this;
	}

	public static unsafe implicit operator ATL.CKnownDestinations*(AtlComHandle an)
	{
		return an._ptr;
	}

	#region IDisposable 成员
	/// <summary>
	/// Both branches call Release, so explicit disposal and finalization do the same cleanup;
	/// SuppressFinalize then keeps the finalizer from calling it again.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Release();
		}
		else
		{
			Release();
		}
	}
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}

public partial class JumpListHandle : IDisposable
{
	private unsafe CJumpList* _ptr;
	public unsafe JumpListHandle()
	{
		_ptr = null;
	}
	~JumpListHandle()
	{
		Release();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public unsafe JumpListHandle op_Assign(CJumpList* t)
	{
		Attach(t);
		return this;
	}

	public static unsafe implicit operator CJumpList*(JumpListHandle an)
	{
		return an._ptr;
	}

	#region IDisposable 成员
	/// <summary>
	/// Same cleanup as in AtlComHandle: Release runs on either path.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Release();
		}
		else
		{
			Release();
		}
	}
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}
