/*
 * Each frame, counts the courses whose saved status is "completed" and enables that many award
 * images in order, hiding the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class Awards : MonoBehaviour {

	public Image[] images;

	/// <summary>
	/// All images start hidden until the first Update sets them from the saved course status.
	/// </summary>
	void Awake() {
		foreach (Image image in images) {
			image.enabled = false;
		}
	}

	void Update(){
		int completedCourses = 0;
		for (int i = 0; i < GeneralData.savedData.courseStatus.Length; i++) {
			if (GeneralData.savedData.courseStatus[i] == "completed")
				completedCourses ++;
		}
		for (int i = 0; i < images.Length; i++) {
			images[i].enabled = (i < completedCourses);
		}
	}
}
