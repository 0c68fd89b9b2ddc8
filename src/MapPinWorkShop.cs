/*
 * Workshop pin that is never completed. On enable it initialises its custom timer. Each frame it
 * hides the timer while the profile has no Workshop data and shows it once the timer's IsNull is
 * false; in other cases the timer's visibility is left as it was.
 */
using UnityEngine;

public class MapPinWorkShop : MapPin
{
    #region MapPin
    public override bool isCompleted
    {
        get { return false; }
    }
    #endregion

    [SerializeField] private CustomTimer customTimer;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (customTimer)
        {
            customTimer.Init();
        }
    }

    #region MonoBehaviour
    private void Update()
    {
        if (!customTimer)
        {
            return;
        }

        if (Settings.Instance.profile.ProgressEvents.Workshop == null)
        {
            customTimer.gameObject.SetActive(false);
            return;
        }

        if (!customTimer.IsNull)
        {
            customTimer.gameObject.SetActive(true);
        }
    }
    #endregion
}
