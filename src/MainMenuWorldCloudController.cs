/*
 * Moves one cloud sprite from right to left across the menu sky forever. Each pass floats it at a
 * constant speed to a point past the left edge, then re-rolls its speed, size, flip, sorting layer
 * and color, and restarts it just past the right edge after one second. Awake reads the spawn
 * offset through MainMenuWorldEnvironmentController.Instance, so that controller's Awake must run
 * first.
 */
using System.Collections;
using UnityEngine;

public class MainMenuWorldCloudController : MonoBehaviour
{
    // Movement settings
    private float movementSpeed;

    private SpriteRenderer spriteRenderer;
    private float spawnAreaOffset;
    private float sizeIndex;

    private void Awake()
    {
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        spawnAreaOffset = MainMenuWorldEnvironmentController.Instance.environmentAreaSpawnOffset;
    }

    private void Start()
    {
        StartCoroutine(Exist());
    }

    private IEnumerator Exist()
    {
        // The first reset skips repositioning, so the cloud keeps the position its spawner gave
        // it, which may be mid-screen.
        ResetCloud(false);

        while (true)
        {
            yield return StartCoroutine(Float(GenerateEndPoint()));
            ResetCloud(true);
            yield return Utils.oneSecondWait;
        }
    }

    public IEnumerator Float(Vector2 targetPosition)
    {
        while (true)
        {
            if (Utils.IsPositionWithinArea(transform.position, 1f, targetPosition))
                break;

            MovementManager.Move(transform, targetPosition, movementSpeed);
            yield return null;
        }

    }

    private void ResetCloud(bool setStartPosition)
    {
        movementSpeed = Utils.RandomRangeF(5, 10);
        sizeIndex = Utils.RandomRangeF(25, 60);
        transform.localScale = new Vector3(sizeIndex, sizeIndex, 1);
        
        if (Utils.RandomRangeF(0, 1) < 0.5)
            spriteRenderer.flipX = true;
        else
            spriteRenderer.flipX = false;
        if (Utils.RandomRangeF(0, 1) < 0.5)
            spriteRenderer.sortingLayerName = "Weather";
        else
            spriteRenderer.sortingLayerName = "Ground";
        // Half the clouds get the regular color, and a quarter get each of the two transparent
        // colors.
        if (Utils.RandomRangeF(0, 1) < 0.5)
            spriteRenderer.color = MainMenuWorldEnvironmentController.Instance.regularCloudColor;
        else
        {
            if (Utils.RandomRangeF(0, 1) < 0.5)
                spriteRenderer.color = MainMenuWorldEnvironmentController.Instance.slightlyTransparentCloudColor;
            else
                spriteRenderer.color = MainMenuWorldEnvironmentController.Instance.veryTransparentCloudColor;
        }

        if (setStartPosition)
            SetStartPosition();
    }

    private void SetStartPosition()
    {
        // Starts one x-scale past the right edge, with y up to spawnAreaOffset beyond the top or
        // bottom. With an offset of 100, y ranges from -100 to Screen.height + 100.
        transform.position = new Vector2(Screen.width + transform.localScale.x, Utils.RandomRangeF(-spawnAreaOffset, Screen.height + spawnAreaOffset));
    }

    private Vector2 GenerateEndPoint()
    {
        // The target lies past -spawnAreaOffset by the cloud's own x-scale, mirroring the
        // right-side start.
        return new Vector2(-spawnAreaOffset - transform.localScale.x, Utils.RandomRangeF(-spawnAreaOffset, Screen.height + spawnAreaOffset));
    }
}
