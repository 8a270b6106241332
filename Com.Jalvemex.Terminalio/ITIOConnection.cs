/*
 * Exposes a Java connection object and the Java listener it reports to as two .NET interfaces.
 * Each member has a Register attribute giving the Java method name, its JNI signature and a
 * connector handler on an invoker type in the TerminalIO.Droid assembly. Callers read the state
 * and MTU sizes, send bytes with Transmit, and register an ITIOConnectionCallback with
 * SetListener. Each callback method receives the ITIOConnection first. Both interfaces extend
 * IJavaObject and IJavaPeerable, so each instance stands for a Java peer and is disposable.
 */
namespace Com.Jalvemex.Terminalio {
	/// <summary>
	/// The third argument names the invoker type the runtime uses to wrap a Java object
	/// implementing this interface when no managed type represents it.
	/// </summary>
	[global::Android.Runtime.Register ("com/jalvemex/terminalio/TIOConnection", "", "Com.Jalvemex.Terminalio.ITIOConnectionInvoker")]
	public interface ITIOConnection : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
		/// <summary>
		/// Maps to Java getConnectionState with signature ()I: no arguments, returning a Java int
		/// as a C# int.
		/// </summary>
		int ConnectionState {
			[global::Android.Runtime.Register ("getConnectionState", "()I", "GetGetConnectionStateHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")] get;
		}
		/// <summary>
		/// Local and remote MTU sizes are separate getters, and the callback has matching
		/// OnLocalUARTMtuSizeUpdated and OnRemoteUARTMtuSizeUpdated methods, each taking one int.
		/// </summary>
		int LocalMtuSize {
			[global::Android.Runtime.Register ("getLocalMtuSize", "()I", "GetGetLocalMtuSizeHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")] get;
		}
		/// <summary>
		/// The Java return type in the signature, Lcom/jalvemex/terminalio/TIOPeripheral;, is
		/// surfaced here as ITIOPeripheral.
		/// </summary>
		global::Com.Jalvemex.Terminalio.ITIOPeripheral Peripheral {
			[global::Android.Runtime.Register ("getPeripheral", "()Lcom/jalvemex/terminalio/TIOPeripheral;", "GetGetPeripheralHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")] get;
		}
		int RemoteMtuSize {
			[global::Android.Runtime.Register ("getRemoteMtuSize", "()I", "GetGetRemoteMtuSizeHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")] get;
		}
		/// <summary>
		/// Cancel and Disconnect both have signature ()V, so the call itself returns no result.
		/// </summary>
		[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")]
		void Cancel ();
		[global::Android.Runtime.Register ("disconnect", "()V", "GetDisconnectHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")]
		void Disconnect ();
		/// <summary>
		/// Signature (I)V takes one int and returns nothing; the callback declares a matching
		/// OnReadRemoteRssi with two int parameters.
		/// </summary>
		[global::Android.Runtime.Register ("readRemoteRssi", "(I)V", "GetReadRemoteRssi_IHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")]
		void ReadRemoteRssi (int p0);
		/// <summary>
		/// The parameter is nullable, as any Java object reference may be null.
		/// </summary>
		[global::Android.Runtime.Register ("setListener", "(Lcom/jalvemex/terminalio/TIOConnectionCallback;)V", "GetSetListener_Lcom_jalvemex_terminalio_TIOConnectionCallback_Handler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")]
		void SetListener (global::Com.Jalvemex.Terminalio.ITIOConnectionCallback? p0);
		/// <summary>
		/// [B in the signature is a Java byte array. Unlike the byte[]? in OnDataReceived, this
		/// parameter is declared non-nullable.
		/// </summary>
		[global::Android.Runtime.Register ("transmit", "([B)V", "GetTransmit_arrayBHandler:Com.Jalvemex.Terminalio.ITIOConnectionInvoker, TerminalIO.Droid")]
		void Transmit (byte[] p0);

	}

	/// <summary>
	/// Every method here returns void and takes the originating ITIOConnection first, so one
	/// listener can tell apart events from several connections.
	/// </summary>
	[global::Android.Runtime.Register ("com/jalvemex/terminalio/TIOConnectionCallback", "", "Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker")]
	public interface ITIOConnectionCallback : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
		/// <summary>
		/// OnConnectFailed and OnDisconnected both pass a nullable string alongside the connection.
		/// </summary>
		[global::Android.Runtime.Register ("onConnectFailed", "(Lcom/jalvemex/terminalio/TIOConnection;Ljava/lang/String;)V", "GetOnConnectFailed_Lcom_jalvemex_terminalio_TIOConnection_Ljava_lang_String_Handler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnConnectFailed (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, string? p1);
		[global::Android.Runtime.Register ("onConnected", "(Lcom/jalvemex/terminalio/TIOConnection;)V", "GetOnConnected_Lcom_jalvemex_terminalio_TIOConnection_Handler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnConnected (global::Com.Jalvemex.Terminalio.ITIOConnection? p0);
		/// <summary>
		/// The received bytes arrive as a nullable byte[], so a handler should allow for null.
		/// </summary>
		[global::Android.Runtime.Register ("onDataReceived", "(Lcom/jalvemex/terminalio/TIOConnection;[B)V", "GetOnDataReceived_Lcom_jalvemex_terminalio_TIOConnection_arrayBHandler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnDataReceived (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, byte[]? p1);
		/// <summary>
		/// Signature (…;II)V passes two Java ints after the connection, the same shape as
		/// OnReadRemoteRssi.
		/// </summary>
		[global::Android.Runtime.Register ("onDataTransmitted", "(Lcom/jalvemex/terminalio/TIOConnection;II)V", "GetOnDataTransmitted_Lcom_jalvemex_terminalio_TIOConnection_IIHandler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnDataTransmitted (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, int p1, int p2);
		[global::Android.Runtime.Register ("onDisconnected", "(Lcom/jalvemex/terminalio/TIOConnection;Ljava/lang/String;)V", "GetOnDisconnected_Lcom_jalvemex_terminalio_TIOConnection_Ljava_lang_String_Handler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnDisconnected (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, string? p1);
		[global::Android.Runtime.Register ("onLocalUARTMtuSizeUpdated", "(Lcom/jalvemex/terminalio/TIOConnection;I)V", "GetOnLocalUARTMtuSizeUpdated_Lcom_jalvemex_terminalio_TIOConnection_IHandler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnLocalUARTMtuSizeUpdated (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, int p1);
		[global::Android.Runtime.Register ("onReadRemoteRssi", "(Lcom/jalvemex/terminalio/TIOConnection;II)V", "GetOnReadRemoteRssi_Lcom_jalvemex_terminalio_TIOConnection_IIHandler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnReadRemoteRssi (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, int p1, int p2);
		[global::Android.Runtime.Register ("onRemoteUARTMtuSizeUpdated", "(Lcom/jalvemex/terminalio/TIOConnection;I)V", "GetOnRemoteUARTMtuSizeUpdated_Lcom_jalvemex_terminalio_TIOConnection_IHandler:Com.Jalvemex.Terminalio.ITIOConnectionCallbackInvoker, TerminalIO.Droid")]
		void OnRemoteUARTMtuSizeUpdated (global::Com.Jalvemex.Terminalio.ITIOConnection? p0, int p1);

	}
}
