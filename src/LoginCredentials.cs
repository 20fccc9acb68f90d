/*
 * Static fields hold the login details, shared by every instance rather than stored per component.
 */
using UnityEngine;

public class LoginCredentials : MonoBehaviour
{
	public static string username;
	public static string password;
	public static string sessionID;
	public static string bazaUserID;
}
