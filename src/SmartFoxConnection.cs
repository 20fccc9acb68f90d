using UnityEngine;
using Sfs2X;


/// <summary>
/// Singleton holder for the shared SmartFox client; the component exists so OnApplicationQuit can
/// disconnect it when the app exits.
/// </summary>
public class SmartFoxConnection : MonoBehaviour {

 // отвечает за подключение к серверу SFS

 // The one connector
 private static SmartFoxConnection mInstance = null;

 private static SmartFox smartFox;

 /// <summary>
 /// Both getter and setter create the holder object on first use, so reading before any assignment
 /// still spawns it but returns null until a client is set.
 /// </summary>
 public static SmartFox Connection { // The static property through which it will always be accessed
  // checks if there already is one object, and creates it if not
  get {
   if (mInstance == null) {
    // create new game object: which holds this component
    mInstance = new GameObject("SmartFoxConnection").AddComponent(typeof(SmartFoxConnection)) as SmartFoxConnection;
   }
   // returns a ref to the connection object
   return SmartFoxConnection.smartFox;
  }
  set {
   //create one only if one doesn't exist
   if (mInstance == null) {
    // create new game object: which holds this component
    mInstance = new GameObject("SmartFoxConnection").AddComponent(typeof(SmartFoxConnection)) as SmartFoxConnection;
   }
   // refers the object which is attached with this script
   SmartFoxConnection.smartFox = value;
  }
 }
 public static bool IsInitialized {
  get { return (smartFox != null); }
 }

 /// <summary>
 /// Only a connected client is disconnected; a null or already closed client is left alone.
 /// </summary>
 void OnApplicationQuit() {
  // Disconnect on app exit
  if (smartFox != null && smartFox.IsConnected) {
   smartFox.Disconnect();
  }
 }

}
