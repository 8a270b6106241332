using Android.Runtime;

namespace Com.Jalvemex.Terminalio
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOManagerCallback']"
	[Register ("com/jalvemex/terminalio/TIOManagerCallback", "", "Com.Jalvemex.Terminalio.ITIOManagerCallbackInvoker")]
	public interface ITIOManagerCallback : IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOManagerCallback']/method[@name='onPeripheralFound' and count(parameter)=1 and parameter[1][@type='com.jalvemex.terminalio.TIOPeripheral']]"
		[Register ("onPeripheralFound", "(Lcom/jalvemex/terminalio/TIOPeripheral;)V", "GetOnPeripheralFound_Lcom_jalvemex_terminalio_TIOPeripheral_Handler:Com.Jalvemex.Terminalio.ITIOManagerCallbackInvoker, TerminalIO.Droid")]
		void OnPeripheralFound (Com.Jalvemex.Terminalio.ITIOPeripheral p0);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalvemex.terminalio']/interface[@name='TIOManagerCallback']/method[@name='onPeripheralUpdate' and count(parameter)=1 and parameter[1][@type='com.jalvemex.terminalio.TIOPeripheral']]"
		[Register ("onPeripheralUpdate", "(Lcom/jalvemex/terminalio/TIOPeripheral;)V", "GetOnPeripheralUpdate_Lcom_jalvemex_terminalio_TIOPeripheral_Handler:Com.Jalvemex.Terminalio.ITIOManagerCallbackInvoker, TerminalIO.Droid")]
		void OnPeripheralUpdate (Com.Jalvemex.Terminalio.ITIOPeripheral p0);
	}
}
