/// <summary>
/// Holds one static, writable package-name string that other code can read.
/// </summary>
public class BillingCONST {
public BillingCONST() {
}
public static string PLUGIN_PKG = "com.calravel.gianasisters";
}
