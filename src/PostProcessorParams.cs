using System;

/// <summary>
/// A look of the camera's post effect, such as black and white, put on top of the others while it is
/// pushed.
/// </summary>
[Serializable]
public class PostProcessorParams
{
    public float saturation = 1f;

    public void PushParams(PostProcessor processor)
    {
        processor.pushed.Add(this);
    }

    public void PopParams(PostProcessor processor)
    {
        processor.pushed.Remove(this);
    }
}
