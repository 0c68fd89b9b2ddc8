using UnityEngine;

/// <summary>
/// Passes a widget's locked state to its Animator.
/// </summary>
public class AnimatorState : MonoBehaviour
{
    private bool _locked;

    public bool locked
    {
        get { return _locked; }
        set
        {
            _locked = value;
            var animator = GetComponent<Animator>();
            if (animator)
                animator.SetBool("locked", value);
        }
    }
}
