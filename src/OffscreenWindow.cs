using UnityEngine;

/**
 * Manages the movement and value checking of an OffscreenWindow, that is, the player is out of the camera view at least partially
 */
public class OffscreenWindow : MonoBehaviour
{
    public Transform playerTransform;
    public Transform arrowTransform;

    public Camera mainCam;
    public GameObject background;

    public float arrowMinX;
    public float arrowMaxX;
    public float arrowMinY;
    public float arrowMaxY;

    private float minX;
    private float maxX;
    private float minY;
    private float maxY;

    private bool minMaxValuesCalculated;


    private void Update()
    {
        updatePosition();
    }

    //min and max calculating works only after object was set active. Do when object is first set active.
    public void SetActive(bool activate)
    {
        gameObject.SetActive(activate);
        if (!activate)
        {
            return;
        }

        if (!minMaxValuesCalculated)
        {
            calculateMinMaxValues();
            minMaxValuesCalculated = true;
        }

        updatePosition();
    }

    private void updatePosition()
    {
        // Only the z depth of the window is kept; x and y follow the player, clamped to the
        // screen.
        Vector3 posInScreen = mainCam.WorldToScreenPoint(transform.position);
        Vector3 playerPosInScreen = mainCam.WorldToScreenPoint(playerTransform.position);

        posInScreen.x = Mathf.Max(minX, Mathf.Min(maxX, playerPosInScreen.x));
        posInScreen.y = Mathf.Max(minY, Mathf.Min(maxY, playerPosInScreen.y));

        Vector3 posInWorld = mainCam.ScreenToWorldPoint(posInScreen);

        transform.position = posInWorld;

        updateArrow();
    }

    private void updateArrow()
    {
        // The arrow is moved onto the player and then clamped in local space, so it stays inside
        // the window while pointing at the player.
        arrowTransform.position = playerTransform.position;
        Vector3 pos = arrowTransform.localPosition;


        pos.x = Mathf.Max(arrowMinX, Mathf.Min(arrowMaxX, pos.x));
        pos.y = Mathf.Max(arrowMinY, Mathf.Min(arrowMaxY, pos.y));

        arrowTransform.localPosition = pos;

        Vector2 dirVec = playerTransform.position - arrowTransform.position;

        //approximate out of screen area ellipsis
        if (dirVec.x <= 0)
        {
            arrowTransform.rotation = Quaternion.Euler(new Vector3(0, 0, Vector2.Angle(new Vector2(0, 1), dirVec)));
        }
        else
        {
            arrowTransform.rotation = Quaternion.Euler(new Vector3(0, 0, -Vector2.Angle(new Vector2(0, 1), dirVec)));
        }
    }

    //generate new minMax values. Has to be called when window becomes active (otherwise camera screen is zero sized)
    private void calculateMinMaxValues()
    {
        SpriteRenderer spriteRenderer = background.GetComponent<SpriteRenderer>();

        Rect cameraDimensions = mainCam.pixelRect;
        Bounds bounds = spriteRenderer.bounds;

        Vector3 min = transform.position + bounds.min;
        Vector3 max = transform.position + bounds.max;

        Vector3 minOnScreen = mainCam.WorldToScreenPoint(min);
        Vector3 maxOnScreen = mainCam.WorldToScreenPoint(max);

        // On-screen size of the window background. Half of it is kept from each screen edge so the
        // window stays fully visible.
        Vector3 sizeOnScreen = (maxOnScreen - minOnScreen);

        minX = cameraDimensions.x + sizeOnScreen.x / 2;
        minY = cameraDimensions.y + sizeOnScreen.y / 2;
        maxX = cameraDimensions.x + cameraDimensions.width - sizeOnScreen.x / 2;
        maxY = cameraDimensions.y + cameraDimensions.height - sizeOnScreen.y / 2;
    }
}
