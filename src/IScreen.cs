/*
 * Base for screens managed by ScreenController: empty virtual lifecycle hooks for subclasses to
 * override, plus helpers that identify the screen by its GameObject name. PopMe pops one screen
 * when this one is current and otherwise removes it from the stack by name.
 */
using UnityEngine;

public class IScreen : MonoBehaviour {
    
    private ScreenController.ScreenInput _cachedInput;

    public virtual bool Optimize
    {
        get { return false; }
    }

    public virtual void Activate() {
    }

    public virtual void Deactivate() {
    }

    public virtual void Preload() {
    }

    public virtual void OnPush() {
    }

    public virtual void OnPop() {
    }

    public virtual void OnDeactivate() {
    }

    public virtual void OnLoseFocus() {
    }

    public virtual void PopMe() {
        if (ScreenController.instance.currentScreen == name) {
            ScreenController.instance.PopScreen(1);
        }
        else {
            ScreenController.instance.RemoveScreenFromStack(name);
        }
    }

    public bool isCurrent {
        get {
            return ScreenController.instance.currentScreen == name;
        }
    }

    /// <summary>
    /// The ScreenInput component is looked up once and cached; a null result is looked up again on
    /// the next call.
    /// </summary>
    public ScreenController.ScreenInput input {
        get {
            if(_cachedInput == null) {
                _cachedInput = GetComponent<ScreenController.ScreenInput>();
            }
            return _cachedInput;
        }
    }
}
