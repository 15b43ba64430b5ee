/// <summary>
/// An object that G2OHandler tells, on every gaze ray, whether the ray hits it.
/// </summary>
public interface IAdvancedGazeFocusable
{
    void HasRay(bool hasRay, float timestampInMs);
}
