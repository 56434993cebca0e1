/*
 * Offers a static game status hook whose body is empty, so calls do nothing.
 */
using UnityEngine;

public class ReportStats : MonoBehaviour
{

    public static void SendGameStatusUpdate()
    {
    }
}
