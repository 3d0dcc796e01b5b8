/*
 * A list entry that shows a course thumbnail and title while filling an H5WorkCourse from the
 * values passed to its setters. GetH5WorkCourse returns that same instance, so later setter calls
 * change what callers already hold.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class CourseName : MonoBehaviour
{
    private RawImage icon;
    private Text titel;
    public Image background;

    private int WorkId;
    private H5WorkCourse H5WorkCourse;
    private bool saveFile;
    private void Awake()
    {
        this.WorkId = 0;
        this.H5WorkCourse = new H5WorkCourse();
        this.icon = GameUtility.FindDeepChild<RawImage>(gameObject, "Course_Image");
        this.titel = GameUtility.FindDeepChild<Text>(gameObject, "Course_Titel");

    }

    public void SetImg(string Thumb,bool forceRefresh = false)
    {
        this.H5WorkCourse.Thumb = Thumb;
        
        // Thumb is stored before the download starts, so it is kept even when the download yields
        // null and the icon is left unchanged.
        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>( Thumb, RectTexture, null, true, "course", "course_",72));
    }


    private void RectTexture(Texture2D tex)
    {
        if (tex != null)
        {
            this.icon.texture = tex;
        }
    }

    public void SetHomeWork(string Name)
    {
        this.titel.text = Name;
        this.H5WorkCourse.Title = Name;
    }

    public void SetCourseLevel(int Levels)
    {
        this.H5WorkCourse.Levels = Levels;
    }

    public void SetID(int id)
    {
        this.WorkId = id;
        // string.Concat turns the int into its decimal text; for example, 42 becomes "42".
        this.H5WorkCourse.Id = string.Concat(id, string.Empty);

    }

    public void SetColor(Color color)
    {
        this.background.color = color;
    }

    public int GetID()
    {
        return this.WorkId;
    }

    public H5WorkCourse GetH5WorkCourse()
    {
        return H5WorkCourse;
    }

    /// <summary>
    /// Returns the same WorkId as GetID.
    /// </summary>
    public int GetModel()
    {
        return this.WorkId;
    }

}
