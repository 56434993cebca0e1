using UnityEngine;

/// <summary>
/// Lets developers update the course files from the server (Ctrl+U on the hub sign-in).
/// </summary>
public class UpdateOperator : MonoBehaviour
{
    /// <summary>
    /// Opens the update-questions panel, which loads the question file from the server when the
    /// server has a newer one.
    /// </summary>
    public void Really_GetFile()
    {
        GeneralData.Instance.updateQuestions.gameObject.SetActive(true);
    }
}
