/*
 * Inspector holder for a course's data asset, supplemental data, app page, minimum app version and
 * button sprite.
 */
using UnityEngine;
using RENSANOR;


public class CourseDataLoader : MonoBehaviour
{
  public CourseData courseData;
  public CourseDataSupplimental courseDataSupplimental;
  public string appPage = null;
  public string min_app_version = null;
  public Sprite buttonSprite = null;
}
