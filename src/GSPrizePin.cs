/*
 * Shows a pin while GSChampionshipEndScreen.isValidForPin is true and re-checks it on every
 * Championship status update and prize collection while enabled. The instance event is only joined
 * when an instance exists at enable time.
 */
using UnityEngine;

public class GSPrizePin : MonoBehaviour
{
    [SerializeField] GameObject pinRoot;

    void Awake()
    {
        Show(false);
    }

    void OnEnable()
    {
        if(Championship.Instance)
        {
            Championship.Instance.onStatusUpdate += onStatusUpdate;
        }
        Championship.OnCollectPrize += onStatusUpdate;
        onStatusUpdate();
    }

    void OnDisable()
    {
        Championship.OnCollectPrize -= onStatusUpdate;
        if(Championship.Instance)
        {
            Championship.Instance.onStatusUpdate -= onStatusUpdate;
        }
    }

    private void onStatusUpdate()
    {
        Show(GSChampionshipEndScreen.isValidForPin);
    }

    private void Show(bool state)
    {
        pinRoot.SetActive(state);
    }
}
