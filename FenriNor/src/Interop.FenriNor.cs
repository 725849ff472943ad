/*
 * Declares the managed view of a COM ActiveX control so .NET code can create it and call it
 * through COM interop. FenriNorClass is the creatable coclass. Its extern methods have no managed
 * body, so the runtime forwards each call to the COM object by dispatch id and marshals strings as
 * BSTRs. The dispinterface _DFenriNor repeats the same methods and ids. The FenriNor interface
 * joins _DFenriNor with the event interface, and its CoClass attribute lets code write new
 * FenriNor() and receive a FenriNorClass instance. The event interfaces declare no members, so
 * there are no events to subscribe to.
 */
namespace FenriNor {

	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// TLBIMP: Support Class for Events interface _DFenriNorEvents
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _DFenriNorEvents_SinkHelper : _DFenriNorEvents {
		/// <summary>
		/// Public field that outside code can write. The constructor leaves it at zero, and nothing
		/// in this class reads or changes it afterward.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Internal, so only code in this assembly can create a sink. Because _DFenriNorEvents has
		/// no members, a sink instance has nothing to handle and only holds m_dwCookie.
		/// </summary>
		internal _DFenriNorEvents_SinkHelper() {
			m_dwCookie = 0;
		}
	}

	/// <summary>
	/// TLBIMP: Coclass FenriNorClass
	/// </summary>
	[Guid("5B1CE9E7-ACBC-4CCF-8854-C208FFAC99B4"), ComSourceInterfaces("FenriNor._DFenriNorEvents\0\0"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComImport]
	public class FenriNorClass : _DFenriNor, FenriNor, _DFenriNorEvents_Event {
		/// <summary>
		/// Like every method here, it is extern with InternalCall, so there is no managed body. The
		/// runtime routes the call to the COM object under DispId 1, with portName passed as a BSTR
		/// and flowControl as a 16-bit value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1), PreserveSig]
		public virtual extern int ConnectCom([MarshalAs(UnmanagedType.BStr)] string portName, int baudRate, short flowControl);
		/// <summary>
		/// netSocket is a signed 16-bit short, so values above 32767 only fit through an unchecked
		/// cast. For example, 50000 becomes -15536, which has the same 16 bits.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2), PreserveSig]
		public virtual extern int ConnectTcp([MarshalAs(UnmanagedType.BStr)] string ipAddress, short netSocket);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3), PreserveSig]
		public virtual extern int Disconnect();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4), PreserveSig]
		public virtual extern int Send([MarshalAs(UnmanagedType.BStr)] string command);
		/// <summary>
		/// The BSTR the control returns is copied into a managed string by the marshaller, which
		/// then frees the native BSTR, so the caller holds no native memory afterward.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string Receive();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6), PreserveSig]
		public virtual extern int SendFrame([MarshalAs(UnmanagedType.BStr)] string requestId, [MarshalAs(UnmanagedType.BStr)] string requestParams);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(7), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string ReceiveFrame();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(8), PreserveSig]
		public virtual extern int SendFile([MarshalAs(UnmanagedType.BStr)] string FileName, int readOn);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(9), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetCRC([MarshalAs(UnmanagedType.BStr)] string request);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(10), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetToken();
		/// <summary>
		/// Takes the same two string arguments as SendFrame (DispId 6) but returns a string rather
		/// than an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(11), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string CreateFrame([MarshalAs(UnmanagedType.BStr)] string requestId, [MarshalAs(UnmanagedType.BStr)] string requestParams);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(12), PreserveSig]
		public virtual extern int LogBegin(int data_log, int entry_log);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(13), PreserveSig]
		public virtual extern int LogEnd();
		/// <summary>
		/// timeout and parser are plain 32-bit ints. Their units and accepted values are decided by
		/// the COM object, since nothing on the managed side checks them.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(14), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string WaitForResponse(int timeout, int parser);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(15), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetParamValue([MarshalAs(UnmanagedType.BStr)] string command, [MarshalAs(UnmanagedType.BStr)] string paramID);
		/// <summary>
		/// Takes an int and returns a string, so the int results of methods such as ConnectCom,
		/// Send or LogBegin can be passed in here.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(16), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetErrText(int errCode);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(17), PreserveSig]
		public virtual extern void CleanUp();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(18), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string FenriNorGetVersion();
		/// <summary>
		/// -552 is the standard OLE stock id DISPID_ABOUTBOX, which containers use to show a
		/// control's About dialog. It is negative because stock ids are reserved outside the 1 to
		/// 18 range used by the other methods.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(-552), PreserveSig]
		public virtual extern void AboutBox();
	}

	/// <summary>
	/// TLBIMP: Coclass interface FenriNor
	/// </summary>
	[Guid("C7616A38-7BF8-4566-8EF1-4E3767525F77"), CoClass(typeof(FenriNorClass))]
	[ComImport]
	public interface FenriNor : _DFenriNor, _DFenriNorEvents_Event {
	}

	/// <summary>
	/// TLBIMP: Dispinterface _DFenriNorEvents
	/// </summary>
	[Guid("0751A862-34BA-4D85-89CF-40B92B59371B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface _DFenriNorEvents {
	}

	/// <summary>
	/// TLBIMP: Event interface _DFenriNorEvents_Event
	/// </summary>
	[ComEventInterface(typeof(_DFenriNorEvents), typeof(_DFenriNorEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _DFenriNorEvents_Event {
	}

	/// <summary>
	/// TLBIMP: Dispinterface _DFenriNor
	/// </summary>
	[Guid("C7616A38-7BF8-4566-8EF1-4E3767525F77"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface _DFenriNor {
		/// <summary>
		/// DispIds here must stay equal to the ones on FenriNorClass, because late-bound calls
		/// through IDispatch are resolved by these numbers and not by method names.
		/// </summary>
		[DispId(1), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int ConnectCom([MarshalAs(UnmanagedType.BStr)] string portName, int baudRate, short flowControl);
		/// <summary>
		/// The parameter types must match FenriNorClass exactly, because through IDispatch a short
		/// is sent as a 2-byte VARIANT and an int as a 4-byte one, and a change of width changes
		/// what the control receives.
		/// </summary>
		[DispId(2), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int ConnectTcp([MarshalAs(UnmanagedType.BStr)] string ipAddress, short netSocket);
		[DispId(3), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int Disconnect();
		[DispId(4), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int Send([MarshalAs(UnmanagedType.BStr)] string command);
		[DispId(5), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Receive();
		/// <summary>
		/// SendFrame returns an int while CreateFrame, which takes the same arguments, returns a
		/// string. Callers through this interface must keep that distinction.
		/// </summary>
		[DispId(6), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int SendFrame([MarshalAs(UnmanagedType.BStr)] string requestId, [MarshalAs(UnmanagedType.BStr)] string requestParams);
		[DispId(7), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ReceiveFrame();
		[DispId(8), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int SendFile([MarshalAs(UnmanagedType.BStr)] string FileName, int readOn);
		[DispId(9), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetCRC([MarshalAs(UnmanagedType.BStr)] string request);
		[DispId(10), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetToken();
		[DispId(11), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string CreateFrame([MarshalAs(UnmanagedType.BStr)] string requestId, [MarshalAs(UnmanagedType.BStr)] string requestParams);
		[DispId(12), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int LogBegin(int data_log, int entry_log);
		[DispId(13), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		int LogEnd();
		[DispId(14), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string WaitForResponse(int timeout, int parser);
		[DispId(15), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetParamValue([MarshalAs(UnmanagedType.BStr)] string command, [MarshalAs(UnmanagedType.BStr)] string paramID);
		[DispId(16), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetErrText(int errCode);
		[DispId(17), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		void CleanUp();
		[DispId(18), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		[return: MarshalAs(UnmanagedType.BStr)]
		string FenriNorGetVersion();
		/// <summary>
		/// Mirrors the -552 stock id on FenriNorClass. Both declarations must keep the same
		/// reserved id so a container's About request reaches this method.
		/// </summary>
		[DispId(-552), MethodImpl(MethodImplOptions.InternalCall), PreserveSig]
		void AboutBox();
	}
}
