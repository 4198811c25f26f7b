using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class PHPScript : MonoBehaviour {
	
	public delegate void Callback(WWW data);
	public delegate void CallbackTexture(WWW data);
	
	private string pURL = "http://api.example/butterfly/butterfly.php";
	private string pHash = "YOUR_HASH_SALT";
	
	// General process

	public void Request(WWWForm nForm, PHPScript.Callback nCallback){
		StartCoroutine(Handle(new WWW(pURL, nForm), nCallback));
	}
	
	public void RequestTexture(string nURL, PHPScript.CallbackTexture nCallback){
		StartCoroutine(HandleTexture(new WWW(nURL), nCallback));
	}
	
	public IEnumerator Handle(WWW nWWW, PHPScript.Callback nCallback){
		yield return nWWW;

		if (nCallback != null){
			nCallback(nWWW);
		}
		// The WWW is disposed right after the callback returns, so the callback must read its data
		// before returning.
		nWWW.Dispose();
	}
	
	public IEnumerator HandleTexture(WWW nWWW, PHPScript.CallbackTexture nCallback){
		yield return nWWW;

		if (nCallback != null){
			nCallback(nWWW);
		}
		nWWW.Dispose();
	}
	
	public string Md5Sum(string strToEncrypt)
	{
	    System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
	    byte[] bytes = ue.GetBytes(strToEncrypt);
	   
	    // hash bytes
	    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
	    byte[] hashBytes = md5.ComputeHash(bytes);
	   
	    // Convert the hash bytes to a string (base 16)
	    string hashString = "";
	   
	    for (int i = 0; i < hashBytes.Length; i++)
	    {
	        // Each byte becomes lowercase hex padded to two digits, so 10 gives "0a" and 16 MD5
	        // bytes make 32 characters.
	        hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
	    }
	 	 
	    return hashString.PadLeft(32, '0');
	}
}
