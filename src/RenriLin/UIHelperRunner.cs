using UnityEngine;
namespace RenriLin
{
    /// <summary>
    /// The hidden object that UIHelper makes: each frame it runs what was queued and watches the back key.
    /// </summary>
    public class UIHelperRunner : MonoBehaviour
    {
        void Update()
        {
            UIHelper.Frame();
        }
    }
}
