/*
 * Looks up localized strings through Localization.instance, by string key or by numeric id.
 * GetTexts finds the instance by the GameObject name that Create sets.
 */
using UnityEngine;
using System.IO;

public class Texts : MonoBehaviour
{
	public static Texts Create()
	{
		GameObject gameObject = new GameObject("Texts");
		
		Texts oRet = (Texts)gameObject.AddComponent(typeof(Texts));
		
		return oRet;
	}
	
	public static Texts GetTexts()
	{
		return (Texts)GameObject.Find ("Texts").GetComponent ("Texts");
	}
	
	public void Load(string filename)
	{
	}
	
	int ReadShort(BinaryReader oReader)
	{
		return((oReader.ReadByte()*256)+oReader.ReadByte());
	}
	
	public string Get(int nId)
	{
		// Numeric ids are offset by two, so Get(5) looks up "GS_7".
		nId += 2;
		
		string id = "GS_" + nId.ToString();
		
		return Localization.instance.Get(id);
	}
	
	public string Get(string id)
	{
		return Localization.instance.Get(id);
	}
}
