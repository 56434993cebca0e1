/*
 * A component whose only member is an empty Awake, so attaching it has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenResHandler : MonoBehaviour
{
	void Awake()
	{
	}
}
