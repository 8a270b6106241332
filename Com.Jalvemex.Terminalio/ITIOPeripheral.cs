using System;
using Android.Runtime;

namespace Com.Jalvemex.Terminalio
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']"
	[Register ("com/jalvemex/terminalio/TIOPeripheral", "", "Com.Jalvemex.Terminalio.ITIOPeripheralInvoker")]
	public interface ITIOPeripheral : IJavaObject {
		/// <summary>
		/// The signature returns a java.lang.String reference, so a null from the Java side comes
		/// through as a null C# string.
		/// </summary>
		string Address {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getAddress' and count(parameter)=0]"
			[Register ("getAddress", "()Ljava/lang/String;", "GetGetAddressHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
		}
		
		/// <summary>
		/// The advertisement is returned as the bound TIOAdvertisement wrapper around the Java
		/// object, not as raw bytes.
		/// </summary>
		TIOAdvertisement Advertisement {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getAdvertisement' and count(parameter)=0]"
			[Register ("getAdvertisement", "()Lcom/jalvemex/terminalio/TIOAdvertisement;", "GetGetAdvertisementHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
		}

		/// <summary>
		/// This is only a getter for the peripheral's connection, and it sits alongside Connect.
		/// Connect takes a callback and also returns an ITIOConnection.
		/// </summary>
		ITIOConnection Connection {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getConnection' and count(parameter)=0]"
			[Register ("getConnection", "()Lcom/jalvemex/terminalio/TIOConnection;", "GetGetConnectionHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
		}
		
		/// <summary>
		/// The JNI signature "()I" returns a raw Java int that is not mapped to an enum here.
		/// Callers have to compare it against the library's state values themselves.
		/// </summary>
		int ConnectionState {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getConnectionState' and count(parameter)=0]"
			[Register ("getConnectionState", "()I", "GetGetConnectionStateHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
		}
		
		/// <summary>
		/// Like Address, the name is a Java String reference converted to a C# string, so null is
		/// possible.
		/// </summary>
		string Name {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getName' and count(parameter)=0]"
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
		}

		/// <summary>
		/// Tag maps to getTag and setTag on the Java peripheral, so only a Java.Lang.Object can be
		/// stored. A plain C# value has to be wrapped in a Java.Lang.Object subclass first, and
		/// whatever is set here is read back through the same Java object.
		/// </summary>
		Java.Lang.Object Tag {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='getTag' and count(parameter)=0]"
			[Register ("getTag", "()Ljava/lang/Object;", "GetGetTagHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] get;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='setTag' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
			[Register ("setTag", "(Ljava/lang/Object;)V", "GetSetTag_Ljava_lang_Object_Handler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")] set;
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='connect' and count(parameter)=1 and parameter[1][@type='com.jalvemex.terminalio.TIOConnectionCallback']]"
		[Register ("connect", "(Lcom/jalvemex/terminalio/TIOConnectionCallback;)Lcom/jalvemex/terminalio/TIOConnection;", "GetConnect_Lcom_jalvemex_terminalio_TIOConnectionCallback_Handler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")]
		ITIOConnection Connect (Com.Jalvemex.Terminalio.ITIOConnectionCallback p0);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='setShallBeSaved' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setShallBeSaved", "(Z)V", "GetSetShallBeSaved_ZHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")]
		void SetShallBeSaved (bool p0);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOPeripheral']/method[@name='shallBeSaved' and count(parameter)=0]"
		[Register ("shallBeSaved", "()Z", "GetShallBeSavedHandler:Com.Jalvemex.Terminalio.ITIOPeripheralInvoker, TerminalIO.Droid")]
		bool ShallBeSaved ();
	}
}
