using UnityEngine;

/// <summary>
/// One object of type T: Instance finds it in the scene, or makes one on first use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Called on Instance to make sure the object exists; reading Instance has already found or
    /// made it.
    /// </summary>
    public void CreateInstance()
    {
    }
}
