/*
 * Positions and animates one floating label per upgrade type, reading focus state, the current
 * weapon and the camera from WeapSelect.Instance. Refresh first eases the two sliders and
 * optionally rewrites the text. It then picks the target alpha, scale, parent panel and line
 * visibility from the focus state and from which type is closest to the camera. Update separately
 * eases the local position toward targPosition, which CenterOnWorldPosition sets. Co_Resize
 * animates the widget between its two heights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EnhancedText;

public class UpgradeLabel : MonoBehaviour 
{
    public UIWidget topLeft;
    public UIWidget topRight;
    public UIWidget mainWidget;

    public UIWidget widgetTop;
    public UIWidget widgetMiddle;
    public UIWidget widgetBottom;

    public UILabel titleLabel;
    public UILabel midLabel;
    public UISlider mainSlider;
    public UISlider previewSlider;
    public Collider2D myCollider;
    public NGUILINE myLine;

    public UIWidget[] mySprites;

    public float foregroundHeight1 = 80;
    public float backgroundHeight1 = 60;
    public float titleBottomAnchor = 0.6984127f;
    public float sliderTopAnchor = 0.28f;

	[Header("Debug (ReadOnly)")]
    public UpgradeType myType;
    public bool isClosest;
    public bool isMaximised = true;

    public Vector3 targPosition = Vector3.zero;
    public Vector3 actualPosition = Vector3.zero;
    
    /// <summary>
    /// Shows only the sprite whose array index equals the type's enum value; for example, type
    /// value 2 leaves only mySprites[2] active. Null slots are skipped.
    /// </summary>
    public void SetType( UpgradeType inType )
    {
        myType = inType;
        for( int i = 0 ; i < mySprites.Length ; i++ )
        {
            if( mySprites[i] != null )
            {
                mySprites[i].gameObject.SetActive( i == (int)inType );
            }
        }
    }

    public void UpdateElements( bool textIsDirty = false )
    {
        UpgradeType focusType = WeapSelect.Instance.focusType;
        bool isFocused = WeapSelect.Instance.isFocused;
        bool isFocusing = focusType == myType;

        WeaponUpgrade myUpgrade = WeapSelect.Instance.currentWeapon.UpgradeForType( myType );
        float currentSliderPerc = myUpgrade.GetSliderPercent(StatType.ACTUAL);
        // A NaN value would never recover through the easing formula, so it is reset to 0 first.
        if( float.IsNaN(mainSlider.value) )
        {
            mainSlider.value = 0f;
        }
        // Eases toward the target at rate 8 per second of unscaled time. Moving from 0.2 toward
        // 0.6 with a 0.02 s frame gives 0.2 + 0.4 × 0.16 = 0.264.
        mainSlider.value += (currentSliderPerc - mainSlider.value) * 8f * Time.unscaledDeltaTime;
        float previewSliderPerc = myUpgrade.GetSliderPercent(StatType.PREVIEW);
        if( float.IsNaN(previewSlider.value) )
        {
            previewSlider.value = 0f;
        }
        previewSlider.value += (previewSliderPerc - previewSlider.value) * 8f * Time.unscaledDeltaTime;
        // Labels are rewritten only when the caller marks the text as dirty.
        if( textIsDirty )
        {
            titleLabel.text = myUpgrade.upgradeName;
            midLabel.text = myUpgrade.myType.GetDescription();
        }
    }

    public void UpdatePosition( UpgradeType closestTypeToCamera )
    {
        UpgradeType focusType = WeapSelect.Instance.focusType;
        bool isFocused = WeapSelect.Instance.isFocused;
        bool isFocusing = focusType == myType;

        WeaponUpgrade myUpgrade = WeapSelect.Instance.currentWeapon.UpgradeForType( myType );
        Transform dotTrans = myUpgrade.lineTarget;
        bool isClosest = !isFocused && closestTypeToCamera == myType;
        isClosest = true;
        CenterOnWorldPosition( dotTrans.position, isClosest );

        float targScale = 1f;
        float targAlpha = 1f;
        float targLineAlpha = 1f;
        bool foreground = true;
        // There are four cases. During focus, the focused type's label hides and moves under
        // foregroundPanel, while every other label hides and shrinks toward half size. Without
        // focus, the closest type stays fully visible under foregroundPanel, and the rest hide and
        // shrink toward a tenth.
        if( isFocused )
        {
            if( isFocusing )
            {
                foreground = false;
                targAlpha = 0f;
                targLineAlpha = 0f;
            }
            else
            {
                targAlpha = 0f;
                targScale = 0.5f;
                targLineAlpha = 0f;
            }
        }
        else
        {
            if( myType == closestTypeToCamera )
            {
                targAlpha = 1f;
                foreground = false;
                targLineAlpha = 1f;
            }
            else
            {
                targAlpha = 0f;
                targScale = 0.1f;
                targLineAlpha = 0f;
            }
        }

        // Alpha eases at rate 12 and scale at rate 2 per second of scaled time, so fading settles
        // well before the size does.
        mainWidget.alpha += ( targAlpha - mainWidget.alpha ) * Time.deltaTime * 12f;
        float curScale = transform.localScale.x;
        curScale += (targScale - curScale )* Time.deltaTime * 2f;
        mainWidget.transform.localScale = Vector3.one * curScale;
        
        //NGUI positions
        WeapSelect weapSelect = WeapSelect.Instance;
        // When foreground is true the label goes under backgroundPanel, and when it is false under
        // foregroundPanel. The layer is copied from the new parent, and the collider is enabled
        // only under foregroundPanel.
        transform.parent = ( foreground ? weapSelect.backgroundPanel.transform : weapSelect.foregroundPanel.transform );
        gameObject.layer = transform.parent.gameObject.layer;
        myCollider.enabled = !foreground;
        
        myLine.myWidget.alpha += (targLineAlpha - myLine.myWidget.alpha ) * Time.deltaTime * 2f;
        
        // The connecting line is repositioned only while the label is meant to be visible.
        if( targAlpha > 0.1f )
        {
            myLine.SetPos( this, myUpgrade.lineTarget.position );
        }
    }

    public void Refresh(bool textIsDirty, UpgradeType closestTypeToCamera )
    {
        UpdateElements( textIsDirty );
        UpdatePosition( closestTypeToCamera );
    }

    public void Hide()
    {
        // Writes alpha only when it is not already zero.
        if( mainWidget.alpha != 0 ) mainWidget.alpha = 0;
    }

    [ContextMenu("Maximise")]
    public void Maximise()
    {
        if( isMaximised ) return;
    }

    [ContextMenu("Minimise")]
    public void Minimise()
    {
        if( !isMaximised ) return;
    }

    /// <summary>
    /// Runs for 1.4 s of unscaled time. Going up grows mainWidget from backgroundHeight1 to
    /// foregroundHeight1 and fades widgetMiddle in; at 0.7 s with the defaults the height is 70.
    /// Going down runs in reverse and sets both inner anchors to 0.5.
    /// </summary>
    public IEnumerator Co_Resize( bool goingUp )
    {
        float maxTime = 1.4f;
        float startTime = Time.unscaledTime;
        System.Func<float> timePassed = delegate { return Time.unscaledTime - startTime; };
        while( timePassed() < maxTime )
        {
            float frac = Mathf.Clamp01( timePassed() / maxTime );
            float iFrac = 1f - frac;
            if( goingUp )
            {
                float offset = (foregroundHeight1 - backgroundHeight1);
                // The int cast truncates, so 70.9 becomes 70.
                mainWidget.height = (int)( backgroundHeight1 + (offset * frac));
                widgetMiddle.alpha = frac;
                widgetTop.bottomAnchor.Set(titleBottomAnchor, 0 );
                widgetBottom.topAnchor.Set(sliderTopAnchor, 0 );
            }
            else
            {
                float origHeight = backgroundHeight1;
                float offset = (foregroundHeight1 - backgroundHeight1);
                mainWidget.height = (int)( backgroundHeight1 + (offset * iFrac));
                widgetMiddle.alpha = iFrac;
                widgetTop.bottomAnchor.Set(0.5f, 0 );
                widgetBottom.topAnchor.Set( 0.5f, 0 );
            }
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    public void CenterOnWorldPosition( Vector3 inPosition, bool thisIsClosest = false )
    {
        // The closest label takes the prototype label's local position as its target; other labels
        // track the projected world point.
        if( thisIsClosest )
        {
            targPosition = WeapSelect.Instance.prototypeLabel.transform.localPosition;
        }
        else targPosition = NGUIPosFromWorld3D( inPosition );
    }

    public void Update()
    {
        // A lerp with factor deltaTime × 2 approaches the target exponentially; at 60 fps each
        // frame covers about 3% of the remaining distance.
        actualPosition = Vector3.Lerp( actualPosition, targPosition, Time.deltaTime * 2f );
        transform.localPosition = actualPosition;
    }

    /// <summary>
    /// Maps a world point through WeapSelect's camera to pixels, then to fractions of the screen
    /// centred on zero, then to a 1280 by 720 layout, dropping depth. On a 1920 by 1080 screen,
    /// pixel (1920, 540) becomes (1, 0.5), then (0.5, 0), then (640, 0).
    /// </summary>
    public Vector3 NGUIPosFromWorld3D( Vector3 worldPos )
    {
        // Convert world position to screen position, then NGUI world
        Vector3 screenPos = WeapSelect.Instance.myCamera.WorldToScreenPoint(worldPos);
        float myX = (screenPos.x / UnityEngine.Screen.width );
        float myY = ( screenPos.y/ UnityEngine.Screen.height );
        
        //now offset to position of centre of screen in NGUI
        myX -= 0.5f;
        myY -= 0.5f;

        float screenWidth = 1280;
        float screenHeight = 720;

        return new Vector3( myX * screenWidth, myY * screenHeight, 0 );
    }
}
