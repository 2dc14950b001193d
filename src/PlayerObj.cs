/*
 * Attaches a face model to a player avatar and passes on its expressions. Player.OnSetFace and
 * Player.OnPlayExpression are static, so every PlayerObj hears each call and ignores any whose
 * GameObject is not its own. SetFace must run before PlayExpression, because until then faceGm is
 * null.
 */
using UnityEngine;

public class PlayerObj : MonoBehaviour
{
    #region Variables
    public LorvoNex.Player myPlayer;
    #endregion
    GameObject faceGm;
    public static System.Action<Config.Expression, GameObject> OnShowExpression;

    #region Unity Functions

    private void Awake()
    {
        LorvoNex.Player.OnPlayExpression += PlayExpression;
        LorvoNex.Player.OnSetFace += SetFace;
    }

    private void OnDestroy()
    {
        LorvoNex.Player.OnPlayExpression -= PlayExpression;
        LorvoNex.Player.OnSetFace -= SetFace;
    }
    #endregion
    public void SetFace(int faceId, GameObject obj)
    {
        if (obj != this.gameObject)
        {
            return;
        }
        GameObject face = AvtarModel.instance.avtarFace[faceId];
        // The face is made a child of this object's second child, so the avatar needs at least two
        // children. The instance is kept in faceGm for expressions.
        this.faceGm = Instantiate(face, this.transform.GetChild(1).transform);
     
    }
    public void PlayExpression(GameObject obj, Config.Expression expression )
    {
        if (obj != this.gameObject)
        {
            return;
        }
        OnShowExpression(expression, faceGm);
    }
}
