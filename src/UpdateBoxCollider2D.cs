/*
 * On enable, if the source widget's auto-resize flag is set, it resizes the 2D collider and the
 * result is stretched by xScale and yScale. With the defaults, a 100 by 40 size becomes 160 by 40.
 */
using UnityEngine;

public class UpdateBoxCollider2D : MonoBehaviour 
{
    public UIWidget mySourceSprite;
    public BoxCollider2D myCollider;
    public float xScale = 1.6f;
    public float yScale = 1f;

    private void OnEnable()
    {
        if( mySourceSprite.autoResizeBoxCollider )
        {
            mySourceSprite.ResizeCollider();
            myCollider.size = new Vector2( myCollider.size.x * xScale, myCollider.size.y * yScale );
        }
    }
}
