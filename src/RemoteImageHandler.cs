/*
 * Keeps a list of remote images and loads them one at a time. Each frame, Update starts the load
 * coroutine for the first entry that is neither Loaded nor Loading, so entries in any other
 * status, Error included, are started again later. The static instance finds an existing component
 * in the scene or, failing that, creates one on a new GameObject and logs an error.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteImageHandler : MonoBehaviour
{
    private static RemoteImageHandler m_Instance;
    public static RemoteImageHandler instance
    {
        get
        {
            SetupInstance();
                return m_Instance;
            }
        }

    static void SetupInstance()
    {
        if (m_Instance == null)
        {
            m_Instance = GameObject.FindObjectOfType(typeof(RemoteImageHandler)) as RemoteImageHandler;

            if (m_Instance == null)
            {
                m_Instance = new GameObject("RemoteImageHandler", typeof(RemoteImageHandler)).GetComponent<RemoteImageHandler>();
                // this is bad news. GD broken
                Debug.LogError("Oops  - somethign went bit wrong. The game won't work correctly");
            }

        }

    }


    void Awake()
    {
        SetupInstance();
    }
    List<RemoteImageData> rid = new List<RemoteImageData>();

    void Update()
    {
        for (int i = 0; i < rid.Count; i++)
        {
            if (rid[i].status != RemoteImageDataStatus.Loaded && rid[i].status != RemoteImageDataStatus.Loading)
            {
                StartCoroutine(rid[i].LoadTexture());
                // One coroutine starts per frame; StartCoroutine runs LoadTexture up to its first
                // yield, so the entry is already Loading and is skipped next frame.
                break;
            }
        }
    }
    
    public void AddImage(string httpAddress)
    {
        // Duplicates are matched by exact string equality, so URLs that differ only in case are
        // both kept.
        RemoteImageData rd = rid.Find(x => x.url == httpAddress);
        if (rd != null)
        {
            Debug.Log("Duplicate image " + httpAddress);
            return;
        }
        rid.Add(new RemoteImageData(httpAddress));
    }
}
