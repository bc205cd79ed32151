// Stand-in for the BLE plug-in's companion data types (BleDevice, disconnectReason).
public class BleDevice
{
    public string Adress;
    public string Name;
    public bool Logging;

    public BleDevice(string address, string name, bool logging)
    {
        Adress = address;
        Name = name;
        Logging = logging;
    }
}

public enum disconnectReason
{
    Unknown = 0,
    ScanTimeout = 1,
    BluetoothOff = 2,
    NotSupported = 3
}
