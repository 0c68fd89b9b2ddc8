/*
 * Button that is visible only while the player uses a temporary login; clicking it opens the
 * create-account flow.
 */
using UnityEngine;

public class SaveProgressButton : MonoBehaviour
{
    [SerializeField] private UIButton btn;

    void Start()
    {
        btn.AddOnClick(new EventDelegate(onSaveBtnClick));
    }


    void onSaveBtnClick()
    {
        GSOptionsScreen.ShowCreateAccount();
    }

    void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        btn.SetActiveSafe(JcConnectionHelper.JcLogin.IsTempLogin());
    }
}
