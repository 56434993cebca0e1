/*
 * Holds two shared height values for iOS layouts and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Taskbar : MonoBehaviour
{
	public static float heightiOS = 68f;

	public static float heightiOSX = 100f;
}
