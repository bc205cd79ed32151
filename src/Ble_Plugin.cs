using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Handles the communication between the Android native communications-side and Unity
/// </summary>
public class Ble_Plugin : MonoBehaviour
{
	#region AndroidJavaObject
	/// <summary>
	/// Every static call below goes through this object. It is never assigned in the code shown, so
	/// it must be set before any call that uses it.
	/// </summary>
	private static AndroidJavaObject _plugin;
	#endregion

	#region current Device connecting/Scanning
	/// <summary>
	/// Set by Connect and handed to the connect, ready-for-sync and disconnect events. Those
	/// callbacks ignore the address they receive, so they report whichever device was last passed
	/// to Connect.
	/// </summary>
	private static BleDevice m_currentdevice = null;
	#endregion

	#region logging
	/// <summary>
	/// switch for turning up/down the Debug.Log-messages
	/// </summary>
	private static bool b_Loggin = false; 
	#endregion

	#region BleDeviceFoundEvent
	/// <summary>
	/// Event for DeviceFound
	/// </summary>
	public delegate void BleDeviceFound(BleDevice device);

	/// <summary>
	/// Fire the event if a device has been found
	/// </summary>
	public static event BleDeviceFound BleDeviceFoundEvent;
	#endregion

	#region BleDeviceConnectEvent
	/// <summary>
	/// Event to catch Connect-cases
	/// </summary>
	public delegate void BleDeviceConnect(BleDevice device);

	/// <summary>
	/// Fire the event if a device has been connected to
	/// </summary>
	public static event BleDeviceConnect BleDeviceConnectEvent;
	#endregion

	#region BleDeviceDisconnectEvent
	/// <summary>
	/// Event to catch Disconnect reasons
	/// </summary>
	public delegate void BleDeviceDisconnect(int reason, BleDevice device);

	/// <summary>
	/// Fire event if a Device has been disconnected
	/// </summary>
	public static event BleDeviceDisconnect BleDeviceDisconnectEvent;
	#endregion

	#region BleDeviceScanEvent

	/// <summary>
	/// Scan-Event to give reasons of scan-stop as delegate to the Event BleDeviceScanEvent
	/// </summary>
	public delegate void BleDeviceScan(int reason);

	/// <summary>
	/// Fire this event if a Scan has stopped, giving a reason for logging
	/// </summary>
	public static event BleDeviceScan BleDeviceScanEvent;
	#endregion

	#region BleReadyForSyncEvent
	/// <summary>
	/// Event to catch Connect-cases
	/// </summary>
	public delegate void BleReadyForSync(BleDevice device);

	/// <summary>
	/// Fire the event if a device has been connected, services of interest are mapped and reading for sync
	/// </summary>
	public static event BleReadyForSync BleReadyForSyncEvent;
	#endregion

	#region BleValueChangeEvent
	/// <summary>
	/// Event for Handling received Values
	/// </summary>
	public delegate void BleValueChange(String receivedData);

	/// <summary>
	/// Fire this event on value-change to cacht new values from device in unity
	/// </summary>
	public static event BleValueChange BleValueChangeEvent;
	#endregion

	#region BluetoothHandler
	/// <summary>
	/// used to remenber if bluetooth is activated
	/// </summary>
	static private bool btenabled = true;
	#endregion

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// Awake can be used to initialize any values or game states before the game starts.
	/// Awake is called once during the lifetime of the script instance and before Start.
	/// One use of Awake is to set up references between scripts when a Prefab is instantiated at runtime.
	/// If the MonoBehaviour script component is attached to a Prefab instance that is instantiated during a game session, Awake will be called immediately after all Instantiate processing is complete.
	/// </summary>
	void Awake() {
		// Kept so code elsewhere can reach the live component. The Report*, LogAndroid and
		// ReadyForSync methods are instance methods because native callbacks arrive on a scene
		// object.
		m_instance = this;
	}

	/// <summary>
	/// Initialize the specified shouldLog.
	/// </summary>
	/// <param name="shouldLog">If set to <c>true</c> should log.</param>
	public static void Initialize(bool shouldLog)
	{ 
		// Only the first call sets logging; later calls are ignored. Use LogEvents to change it
		// afterwards.
		if (!m_initialized) {

			b_Loggin = shouldLog;		

			if (b_Loggin) {
				Debug.Log("Ble_Plugin.cs: Start Initialize");
			}

			m_initialized = true;
		}
	}

	/// <summary>
	/// Checks the BLE status.
	/// </summary>
	public static void CheckBLEStatus()
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: checking Ble status");
		}
		// The checks run in order and stop at the first failure. Codes are 1 for no BLE feature, 2
		// for no Bluetooth, 3 for Bluetooth off, and 0 when everything is ready.
		if (!_plugin.Call<bool>("IsBleFeatured",new object[]{})) {
			if(BleDeviceScanEvent!=null){BleDeviceScanEvent(1);}
			}else if(!_plugin.Call<bool>("IsBluetoothAvailable",new object[]{})){
			if(BleDeviceScanEvent!=null){BleDeviceScanEvent(2);}
			}else if(!_plugin.Call<bool>("IsBluetoothTurnedOn",new object[]{})){
				if(BleDeviceScanEvent!=null){BleDeviceScanEvent(3);}
				// Remembered so OnApplicationPause can recheck when the app resumes, for example
				// after the user leaves to the system Bluetooth dialog.
				btenabled=false;
			}else{//all features available, user activated, don't do anything
				btenabled=true;
				if(BleDeviceScanEvent!=null){BleDeviceScanEvent(0);}
			}
		
	}

	public static void EnableBluetooth()
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: enabling Bluetooth");
		}
		_plugin.Call("EnableBluetooth");
	}

	/// <summary>
	/// Sends a command to the Pedometer
	/// </summary>
	/// <param name="TXcommandData">Command Byte Array</param>
	public static void sendPedocommand(byte[] TXcommandData)
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: sending Command to Pedometer");

		}
		_plugin.Call("PedoCommand",TXcommandData);
	}

	/// <summary>
	/// Sends a Command to the Weight scale.
	/// </summary>
	/// <param name="UtcCmd">Utc cmd.</param>
	public static void sendWeightScaleCommand(byte[] UtcCmd)
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: sending Command to WeightScale");

		}
		_plugin.Call("WeightScaleCommand",UtcCmd);
	}

	/// <summary>
	/// Disconnect from the device
	/// </summary>
	public static void Disconnect()
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got Disconnect-command, calling " +
			          "_plugin.Call(Disconnect)");			
		}
		_plugin.Call("Disconnect");
	}



	/// <summary>
	/// Connect with the specified device.
	/// </summary>
	/// <param name="d">D.</param>
	public static void Connect(BleDevice d)
	{
		m_currentdevice = d;
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got Connect-Command, sending _plugin.Call(Connect," 
			          + d.Adress
			          + ");");			
		}
		_plugin.Call("Connect",d.Adress);
	}

	/// <summary>
	/// Restarts the Bluetooth
	/// </summary>
	public static void RestartBluetooth()
	{
		_plugin.Call("RestartBluetooth");
	}

	/// <summary>
	/// Dummy-method for iOS-conform sourcecode. Scan is done in the Ble_Device.jar, Unity uses Gatt.device.connect(blueadress)
	/// </summary>
	/// <param name="Device">Device.</param>
	/// <param name="SecondsToScan">Seconds to scan.</param>
	public static void Scan(string[] Device, int SecondsToScan)
	{
		// The comma-joined list is built but never sent or stored; this method only logs.
		StringBuilder sb = new StringBuilder(String.Empty);

		foreach (string s_Device in Device) {
			sb.Append(s_Device);
			sb.Append(",");
		}
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got Scan-command");
		}
	}




	/// <summary>
	/// Sends the detected features to Ble_Device.jar to decide which device is connected and has to be mapped for sync
	/// </summary>
	/// <param name="Device">Device.</param>
	public static void gotFeatures(string Device)
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got gotFeatures-command with "+Device);
			
		}
		_plugin.Call("gotFeatures",Device);

	}
	/// <summary>
	/// Stops the scan.
	/// </summary>
	public static void StopScan()
	{
		_plugin.Call("StopScan");
	}

	/// <summary>
	/// Stop plugin. 
	/// </summary>
	public static void Stop()
	{
		if(Application.platform==RuntimePlatform.Android){
			_plugin.Call("scanLeDevice", false);
			_plugin.Call("Disconnect");
		}
	}

	/// <summary>
	/// Handles logging of Android by reading the value from Android-Java-plugin
	/// </summary>
	/// <param name="receivedValue">Received value.</param>
	public void LogAndroid(string receivedValue)
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: Got Value: " + receivedValue);
		}

		StartCoroutine (SendDelayedValueChanged (receivedValue));
	}

	IEnumerator SendDelayedValueChanged(string receivedValue)
	{
		if(b_Loggin){Debug.Log("Ble_Plugin.cs: delay");}
		// Values reach the event 0.3 s after arrival and are upper-cased. Several values arriving
		// close together each start their own coroutine.
		yield return new WaitForSeconds(0.3f);

		if (BleValueChangeEvent != null) {
			BleValueChangeEvent(receivedValue.ToUpper());
		}
		yield return 0;
	}


	/// <summary>
	/// Gets informed after a device was found
	/// </summary>
	/// <param name="s_DeviceMACAdress">S device M ac adress.</param>
	public void ReportMacadressFound(string s_DeviceMACAdress)
	{
		//pipe string to separate UUID &Name and MAC-Adress
		string[] InfoForBleDevice = s_DeviceMACAdress.Split(',');
		// The payload is expected to be "name,uuid,address"; fewer than three fields throws
		// IndexOutOfRangeException. Field 1 is not used.
		string BleAdress = InfoForBleDevice[2];
		string BleName = InfoForBleDevice[0];

		BleDevice device=new BleDevice(BleAdress,BleName,b_Loggin);

		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got MAC-Adress from Ble_Device.jar, sending BleDeviceFoundEvent("+s_DeviceMACAdress+")");

		}

		if (BleDeviceFoundEvent != null) {
			BleDeviceFoundEvent(device);
		}
	}

	/// <summary>
	/// Informs events with the scan-reason
	/// </summary>
	/// <param name="s_reason">S_reason.</param>
	public void ReportScan(string s_reason)
	{
		// Throws on a non-numeric reason. The cast in the log only gives a readable name; an
		// unknown value prints as a number.
		int reason = Int32.Parse (s_reason);
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: Scan stopped due to "+(disconnectReason)reason);
		}
		if (BleDeviceScanEvent!=null) {
			BleDeviceScanEvent(reason);		
		}
	}

	public void ReportConnect(string macadress)
	{

		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got MAC-Adress from Ble_Device.jar with "+macadress+" via ReportConnect,\n" +
			          "firing BleDeviceConnectEvent(macadress)");		

		}
		if (BleDeviceConnectEvent != null) {
			// Sends m_currentdevice rather than the received address, so this is null if Connect
			// was never called.
			BleDeviceConnectEvent(m_currentdevice);			
		}
	}

	public void ReadyForSync(string macadress)
	{
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got ReadyForSync from Ble_Device.jar with "+macadress+" via ReportConnect,\n" +
			          "firing BleReadyForSyncEvent(macadress)");			
			
		}
		if (BleReadyForSyncEvent != null) {
			BleReadyForSyncEvent(m_currentdevice);
		}
	}

	/// <summary>
	/// Gets informed once connection to Device is lost
	/// </summary>
	/// <param name="s_reason">S_reason.</param>
	public void ReportDisconnect(string s_reason)
	{
		int reason = Int32.Parse (s_reason);
		if (b_Loggin) {
			Debug.Log("Ble_Plugin.cs: got disconnect-message from Ble_Device.jar via ReportDisconnect, firing BleDeviceDisconnectEvent(" +
			          s_reason +")");
		}

		// The device is captured now, so a Connect during the 1.5 s delay does not change which
		// device is reported.
		StartCoroutine (SendDelayedDisconnect (reason,m_currentdevice));
	}

	IEnumerator SendDelayedDisconnect(int reason, BleDevice device)
	{
		if(b_Loggin){Debug.Log("Ble_Plugin.cs: delayed disconnect");}
		yield return new WaitForSeconds(1.5f);

		if (BleDeviceDisconnectEvent != null) {
			BleDeviceDisconnectEvent(reason,device);
		}
	}
	

	/// <summary>
	/// change logging status
	/// </summary>
	/// <param name="log">If set to <c>true</c> log.</param>
	public static void LogEvents(bool log)
	{
		b_Loggin = log;
	}

	void OnApplicationQuit()
	{
		if(Application.platform==RuntimePlatform.Android){
			_plugin.Call("scanLeDevice", false);
		}
	}

	void OnApplicationPause(bool pause)
	{
		if(b_Loggin){Debug.Log("Ble_Plugin.cs: got on application pause");}
		// Acts only on resume, and only after CheckBLEStatus found Bluetooth off. Reports 3 if it
		// is still off, or 4 if the user has turned it on. btenabled is not reset here, so every
		// later resume fires again until CheckBLEStatus runs.
		if(!pause){
					if(btenabled==false){
						int reason;
						bool enabled=_plugin.Call <bool>("IsBluetoothTurnedOn");
						if(!enabled){
							reason=3;
							if(b_Loggin){Debug.Log("Ble_Plugin.cs: user decided not to turn on Bluetooth. Firing Event: BleDeviceScanEvent(" + enabled + "," + reason + ")");}
							if(BleDeviceScanEvent!=null){BleDeviceScanEvent(reason);}
					
						}else{
							if(b_Loggin){Debug.Log("Ble_Plugin.cs: User decided to turn on Bluetooth. Firing: BleDeviceScanEvent(" + enabled + ",0");}
							if(BleDeviceScanEvent!=null){BleDeviceScanEvent(4);}

						}
					}

		}
	}

	#region private members

	/// <summary>
	/// Short 16-bit service UUIDs in lowercase hex, for matching against the service strings the
	/// device reports.
	/// </summary>
	public const string UUID_HEARTRATE = "180d";
	public const string UUID_PEDOMETER = "fff0";
	public const string UUID_WEIGHTSCALE = "78b2";
	public const string UUID_BLOODPRESSURE = "1810";
	
	/// <summary>
	/// M_instance is the current instance of this component
	/// </summary>
	public static Ble_Plugin m_instance;

	/// <summary>
	/// Detect if initialized
	/// </summary>
	static bool m_initialized;

	/// <summary>
	/// Indicates if is ble enabled
	/// </summary>
	public static bool m_IsBleEnabled = false;

	#endregion
}
