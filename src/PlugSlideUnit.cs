/*
 * Slides RootPlug between the two ends of the SpriteSlide track when the unit is clicked or
 * dragged toward the far end. Each finished slide flips the current side and counts; once
 * UnlockCount slides are counted, the level target is checked 1.5 s later. Hitting another Plug
 * mid-slide bounces it back uncounted. b_IsMove blocks input during a slide, and UnlockMove
 * restarts the slide coroutine and fires OnUnlockMove. In the editor, OnDrawGizmos places the plug
 * at its chosen end and sizes its colliders to the stick sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlugSlideUnit : PlugUnitBase, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField]
    private int UnlockCount = 1;

    [SerializeField]
    private float MoveSpeed = 10f;
    [SerializeField]
    private float OffsetRange = 0.7f;

    [Space]
    [SerializeField]
    bool SetRightSide;
    [Space]
    public Transform RootPlug;
    public SpriteRenderer SpriteSlide;
    private Animation m_Animation;
    /// <summary>
    /// True while RootPlug sits at the left end; set in Start and flipped when each MoveTo
    /// finishes.
    /// </summary>
    bool b_IsNowLeft;
    bool b_IsDrag;
    bool b_IsMove;
    int clickCount;

    float moveRange;

    public override bool IsUnlock => (!IsKey || clickCount >= UnlockCount);

    void Start()
    {
        m_Animation = GetComponentInChildren<Animation>();

        // Each end stop sits OffsetRange inside the sprite's half-width, e.g. width 4 and offset
        // 0.7 give ends at ±1.3.
        moveRange = SpriteSlide.size.x / 2 - OffsetRange;
        Vector2 dir = transform.InverseTransformDirection(SpriteSlide.transform.right);

        // The starting side follows from where RootPlug sits along the track's right axis in this
        // object's local space.
        b_IsNowLeft = Vector2.Dot(RootPlug.localPosition, dir) < 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (b_IsMove || GameManager.Instance.IsGameOver)
            return;

        UnlockMove();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (b_IsMove || GameManager.Instance.IsGameOver)
            return;

        b_IsDrag = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (b_IsMove || GameManager.Instance.IsGameOver)
            return;

        b_IsDrag = false;

        var right = transform.InverseTransformDirection(SpriteSlide.transform.right);

        // Projects the drag onto the direction toward the opposite end, so only drags that way
        // past PlugDragThredhold start a slide.
        float dot = Vector2.Dot(eventData.position - eventData.pressPosition, right * (b_IsNowLeft ? 1 : -1));
        if (dot > GameSetting.PlugDragThredhold)
        {
            UnlockMove();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (b_IsMove || GameManager.Instance.IsGameOver)
            return;

        var right = transform.InverseTransformDirection(SpriteSlide.transform.right);

        // Checked on every drag event, so a slide can start mid-drag; b_IsMove then blocks the
        // later events.
        float dot = Vector2.Dot(eventData.position - eventData.pressPosition, right * (b_IsNowLeft ? 1 : -1));
        if (dot > GameSetting.PlugDragThredhold)
        {
            UnlockMove();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    private void UnlockMove()
    {
        // Cancels any running slide or hint so the new MoveTo starts from the current position.
        StopAllCoroutines();
        StartCoroutine(MoveTo(b_IsNowLeft));
        TUtility.Vibrate();
        if (OnUnlockMove != null)
        {
            OnUnlockMove();
        }
    }

    /// <summary>
    /// toRightSide picks the target end, so a unit now at the left slides right; addCount is false
    /// only for bounces.
    /// </summary>
    private IEnumerator MoveTo(bool toRightSide, bool addCount = true)
    {
        b_IsMove = true;
        Vector2 dir = transform.InverseTransformDirection(SpriteSlide.transform.right);
        Vector2 targetPos = dir * (toRightSide ? moveRange : -moveRange);
        yield return new WaitUntil(() =>
        {
            // Eases toward the target each frame and snaps once within 0.05; the step is the
            // frame's unscaled time, so the slide goes on while the game is paused.
            RootPlug.localPosition = Vector2.Lerp(RootPlug.localPosition, targetPos, Time.unscaledDeltaTime * MoveSpeed);
            return Vector2.Distance(RootPlug.localPosition, targetPos) < 0.05f;
        });

        RootPlug.localPosition = targetPos;
        b_IsNowLeft = !toRightSide;
        b_IsMove = false;

        if (addCount)
        {
            clickCount++;
        }
        // Also reached after bounces once the threshold is met, so the check repeats.
        if (clickCount >= UnlockCount)
        {
            yield return new WaitForSeconds(1.5f);
            GameManager.Instance.CheckLevelTarget();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!b_IsMove)
            return;
        // b_IsNowLeft hasn't flipped yet mid-slide, so the bounce heads back to the side just
        // left, uncounted.
        if (collision.rigidbody != null && collision.rigidbody.gameObject.CompareTag("Plug"))
        {
            Common.PlaySoundEffect("Common:plug2");
            m_Animation.Play("Plug_Shake");
            StopAllCoroutines();
            StartCoroutine(MoveTo(!b_IsNowLeft, false));
            var sparks = Instantiate(Resources.Load<ParticleSystem>("Particles/huoxing"));
            sparks.transform.position = collision.contacts[0].point;
            Destroy(sparks.gameObject, sparks.main.duration);
        }
    }

    /// <summary>
    /// The hint performs a full counted slide, then waits HintDelayTime.
    /// </summary>
    public override IEnumerator DoHint()
    {
        yield return StartCoroutine(MoveTo(b_IsNowLeft));
        yield return new WaitForSeconds(HintDelayTime);
    }


    /// <summary>
    /// Outside play mode RootPlug snaps to the end chosen by SetRightSide. The stick collider takes
    /// the sprite's size and hangs below its pivot; the root collider is 1.7 wide, reaches 0.96
    /// above the stick and is shifted by the root child's position.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (IsKey)
            Gizmos.DrawIcon(transform.position, "LevelTarget", false);

        if (!Application.isPlaying)
        {
            RootPlug.localPosition = transform.InverseTransformDirection(SpriteSlide.transform.right) * ((SpriteSlide.size.x / 2f - OffsetRange) * (SetRightSide ? 1 : -1));
        }
        // The root child must exist or Find throws; a missing stick only skips the collider
        // sizing.
        var stick = RootPlug.Find("root").Find("stick");
        if (stick == null)
            return;

        var box = stick.GetComponent<BoxCollider2D>();

        box.size = stick.GetComponent<SpriteRenderer>().size;
        box.offset = Vector2.zero + Vector2.down * box.size.y * 0.5f;

        var root = RootPlug.GetComponent<BoxCollider2D>();
        var rootSize = box.size;
        rootSize.x = 1.7f;
        rootSize.y += 0.96f;
        root.size = rootSize;
        root.offset = box.offset + Vector2.up * 0.48f + (Vector2)RootPlug.Find("root").localPosition;
    }
}
