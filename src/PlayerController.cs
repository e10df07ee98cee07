/*
 * Drives a physics-based player that walks in the direction it faces, turns and hops when stuck,
 * and ends in a loss, a victory or a walk back to a point. Collisions and triggers are routed by
 * layer and tag into treasure counting, attachment pickup, level-target checks and the finishing
 * states. Worn attachments are kept as bitwise flags in AttachState; they gate gas immunity, enemy
 * kills and immunity to enemy attacks. b_CanMove and b_IsFinish gate FixedUpdate and the contact
 * handlers. Every SetFinishState call schedules GameLose two seconds later, and OnDestroy calls it
 * at once if the object goes away while finished.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour, ILevelTarget, IReactor, IVelocityBeforeCollision
{
    public enum EEmojiType
    {
        None,
        Happy,
        Haipa,
        Yunxuan,
    }

    public enum EFinishType
    {
        None,
        Lose,
        Stone,
        Fire,
        Gas,
        Elect
    }

    public enum EMoveType
    {
        RunNormal,
        RunHappy
    }

    /// <summary>
    /// Assigned in Awake, so the most recently woken PlayerController replaces any earlier one.
    /// </summary>
    public static PlayerController Instance { get; private set; }

    private SkeletonAnimator m_Skeleton;
    private Animator m_Animator;
    private Rigidbody2D m_Rigidbody;
    private Collider2D m_Collider;

    private SpineAttachmentChange m_SpineAttach;
    /// <summary>
    /// True while a MoveToPoint target is set; FixedUpdate clears it once the player comes within 1
    /// unit of the target.
    /// </summary>
    public bool IsMoveToPoint => movePoint != null;

    public SpineAttachmentChange SpineAttach => m_SpineAttach;

    /// <summary>
    /// Copied from the rigidbody at the start of every FixedUpdate, before the physics step, so
    /// collision handlers and other bodies read the velocity from before the impact.
    /// </summary>
    public Vector2 VelocityBeforeCollision { get; private set; }

    /// <summary>
    /// Combined with | and cleared with &amp; ~, and read through CheckAttach's nonzero-mask test.
    /// </summary>
    private ESpineAttach AttachState;

    //记录获得财宝的数量，方便对其通关情况进行判断
    private int getTreatureNum;

    /// <summary>
    /// SpineAttachmentChange is read from the child Animator's object, not from this one.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        m_Animator = GetComponentInChildren<Animator>();
        m_Skeleton = GetComponentInChildren<SkeletonAnimator>();
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_Collider = GetComponent<Collider2D>();
        m_SpineAttach = m_Animator.GetComponent<SpineAttachmentChange>();
    }

    /// <summary>
    /// Only a StartAttach of Mask has an effect: the flag is set and the attachment is shown
    /// directly, without the MaskOn trigger that SetAttach plays.
    /// </summary>
    private void Start()
    {
        //开局初始状态
        if (GameManager.CurrentLevel != null)
        {
            switch (GameManager.CurrentLevel.StartAttach)
            {
                case ESpineAttach.Mask:
                    AttachState |= ESpineAttach.Mask;
                    SpineAttachSetting.Instance.SetPlayerAttach(ESpineAttach.Mask, m_SpineAttach);
                    break;
            }
        }
    }


    /// <summary>
    /// Remaining wait before walking starts; FixedUpdate counts it down only while b_CanMove is
    /// true.
    /// </summary>
    float moveDelay;
    private bool b_CanMove;
    /// <summary>
    /// FixedUpdate waits out delay and then pushes the player every step; type selects the run
    /// animation blend.
    /// </summary>
    public void StartMove(float delay, EMoveType type)
    {
        moveDelay = delay;
        b_CanMove = true;
        SetMoveState(type);
    }

    [ContextMenu("Test Jump")]
    private void TestJumpForce()
    {
        m_Rigidbody.AddForce(Vector2.up * GameSetting.PlayerJumpForce, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Once set, FixedUpdate stops after recording velocity, both contact handlers return early,
    /// and OnDestroy reports a loss.
    /// </summary>
    bool b_IsFinish;

    /// <summary>
    /// Sets b_IsFinish and the fall animation together, so turning it on freezes movement logic and
    /// contact handling.
    /// </summary>
    public void SetFallOutControll(bool on)
    {
        b_IsFinish = on;
        m_Animator.SetBool("fall", on);
    }

    /// <summary>
    /// Seconds counted as stuck, and the anchor position the stuck check measures against.
    /// </summary>
    float beBlockTime;
    Vector3 lastBlockPos;

    Transform movePoint;

    /// <summary>
    /// The walk sound plays at most once per 0.8 s of moving steps: lastWalkAudio counts down by
    /// the fixed step and the sound replays when it reaches zero.
    /// </summary>
    private const float AUDIO_LENGTH_WALK = 0.8f;
    private float lastWalkAudio;

    private void FixedUpdate()
    {

        // Recorded before the finish check, so the value stays current even after the player has
        // finished.
        VelocityBeforeCollision = m_Rigidbody.velocity;
        if (b_IsFinish)
            return;

        if (!b_CanMove)
        {
            m_Animator.SetFloat("moveSpeed", 0f);
            // While idle, fall shows only when the downward velocity component exceeds
            // PlayerFallThredhold.
            m_Animator.SetBool("fall", Vector3.Dot(m_Rigidbody.velocity, Vector2.down) > GameSetting.PlayerFallThredhold);
            return;
        }

        m_Animator.SetBool("fall", false);
        // No push or stuck detection runs until the delay has elapsed.
        if (moveDelay > 0f)
        {
            moveDelay -= Time.deltaTime;
            return;
        }

        //玩家移动
        var v = m_Rigidbody.velocity;
        // FlipX true pushes toward +x, false toward -x; the push accumulates each step and the
        // clamp caps it, e.g. force 2 and max 5 from rest give 2, 4, then 5.
        v.x += GameSetting.PlayerMoveForce * (m_Skeleton.skeleton.FlipX ? 1 : -1);
        v.x = Mathf.Clamp(v.x, -GameSetting.PlayerMaxSpeed, GameSetting.PlayerMaxSpeed);
        m_Rigidbody.velocity = v;

        // moveSpeed returns to 0 only through the !b_CanMove branch above.
        if (Mathf.Abs(v.x) >= GameSetting.PlayerMoveThredhold)
        {
            m_Animator.SetFloat("moveSpeed", 1f);
            if (lastWalkAudio > 0f)
            {
                lastWalkAudio -= Time.fixedDeltaTime;
            }
            else
            {
                lastWalkAudio = AUDIO_LENGTH_WALK;
                Common.PlaySoundEffect("Common:walk");
            }
        }

        // Staying within 0.1 of the anchor adds time; after moving farther the anchor is reset and
        // time still accumulates only if the speed is under 0.1.
        if (Vector2.Distance(transform.position, lastBlockPos) < 0.1f)
        {
            beBlockTime += Time.deltaTime;
        }
        else
        {
            lastBlockPos = transform.position;
            //卡住时开始计时，速度恢复后则停止计时
            if (m_Rigidbody.velocity.magnitude < 0.1f)
            {
                beBlockTime += Time.deltaTime;
            }
            else
            {
                beBlockTime = 0;
            }
        }
        // After more than 1 s stuck, the timer resets, the player turns around unless heading to
        // movePoint, and an upward impulse makes it hop.
        if (beBlockTime > 1.0f)
        {
            beBlockTime = 0;
            if (movePoint == null)
            {
                m_Skeleton.skeleton.FlipX = !m_Skeleton.skeleton.FlipX;
            }
            m_Rigidbody.AddForce(Vector2.up * GameSetting.PlayerJumpForce, ForceMode2D.Impulse);
        }

        // Arriving within 1 unit stops walking, faces along the point's right axis through
        // SetStartPoint and resets the treasure count.
        if (movePoint != null && Vector2.Distance(transform.position, movePoint.position) < 1)
        {
            // stop follow
            b_CanMove = false;
            SetStartPoint(movePoint);
            getTreatureNum = 0;
            movePoint = null;
        }
    }

    /// <summary>
    /// Contacts without a Rigidbody2D are ignored; treasure is recognised by layer, everything else
    /// by the other body's tag.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (b_IsFinish)
            return;
        if (collision.rigidbody == null)
            return;

        if (collision.rigidbody.gameObject.layer == LayerMask.NameToLayer("Treature"))
        {
            Common.PlaySoundEffect("Common:Mcgold");
            Destroy(collision.rigidbody.gameObject);

            //记录获得财宝数量
            if (getTreatureNum < GameManager.TREATURE_NEED)
            {
                getTreatureNum++;
                if (getTreatureNum >= GameManager.TREATURE_NEED)
                {
                    GameManager.Instance.CheckLevelTarget();
                }
            }
        }
        else
        {
            // Contacts are copied up front so effects can spawn at the first contact point; with
            // no contacts the other object's position is used.
            ContactPoint2D[] contacts = new ContactPoint2D[collision.contacts.Length];
            collision.GetContacts(contacts);
            ParticleSystem effect = null;
            switch (collision.rigidbody.gameObject.tag)
            {
                case "Hot":
                    SetFinishState(EFinishType.Fire);
                    break;

                case "AttachItem":
                    {
                        // The item's object name must match an ESpineAttach member exactly, or
                        // Enum.Parse throws; the item is consumed only when that attachment isn't
                        // already worn.
                        var attach = (ESpineAttach)Enum.Parse(typeof(ESpineAttach), collision.rigidbody.gameObject.name);
                        if (!CheckAttach(attach))
                        {
                            SetAttach(attach, true);

                            Destroy(collision.rigidbody.gameObject);
                        }
                    }

                    break;

                case "LevelTarget":
                    // Retagged before Destroy because Destroy takes effect at frame end, so a tag
                    // search in the same frame, such as the one in IsUnlock, no longer finds it.
                    collision.rigidbody.gameObject.tag = "Untagged";
                    Destroy(collision.rigidbody.gameObject);
                    GameManager.Instance.CheckLevelTarget();
                    Common.PlaySoundEffect("Common:get");



                    effect = Instantiate(Resources.Load<ParticleSystem>("Particles/baodian"));
                    if (contacts.Length > 0)
                        effect.transform.position = contacts[0].point;
                    else
                        effect.transform.position = collision.transform.position;
                    break;
                case "DeadObject":
                    SetFinishState(EFinishType.Stone);
                    break;
                case "DeadObjectSpeed":
                    // Death is decided by TUtility from both bodies' pre-impact velocities and the
                    // relative velocity, so the other body must implement
                    // IVelocityBeforeCollision; the hit effect spawns whether or not the player
                    // dies.
                    if (TUtility.CheckDeadObjectSpeed(VelocityBeforeCollision, collision.rigidbody.GetComponent<IVelocityBeforeCollision>().VelocityBeforeCollision, collision.relativeVelocity))
                    {
                        SetFinishState(EFinishType.Stone);
                        Common.PlaySoundEffect("Common:MCdie1");
                    }

                    effect = Instantiate(Resources.Load<ParticleSystem>("Particles/shouji"));
                    if (contacts.Length > 0)
                        effect.transform.position = contacts[0].point;
                    else
                        effect.transform.position = collision.transform.position;
                    break;

                case "Enemy":
                    if (CheckAttach(ESpineAttach.LightSword))
                    {
                        // A positive dot with left means the enemy lies to the left, giving FlipX
                        // false, which matches the walking direction in FixedUpdate.
                        var dot = Vector2.Dot(collision.rigidbody.transform.position - transform.position, Vector2.left);
                        m_Skeleton.skeleton.FlipX = dot < 0;
                        m_Animator.SetTrigger("attack");

                        collision.rigidbody.gameObject.GetComponent<EnemyCommonUnit>().Dead();
                    }
                    break;
            }

            // Each spawned effect is destroyed after its main duration.
            if (effect != null)
                Destroy(effect.gameObject, effect.main.duration);
        }
    }

    /// <summary>
    /// Trigger volumes end play by tag; only Gas can be resisted, by wearing the Mask.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (b_IsFinish)
            return;

        switch (collision.gameObject.tag)
        {
            case "Gas":
                if (!CheckAttach(ESpineAttach.Mask))
                {
                    SetFinishState(EFinishType.Gas);
                }
                break;

            case "Electric":
                SetFinishState(EFinishType.Elect);
                break;

            case "Hot":
                SetFinishState(EFinishType.Fire);
                break;

            case "DeadObject":
                SetFinishState(EFinishType.Stone);
                break;
        }
    }

    public void SetMoveState(EMoveType state)
    {
        m_Animator.SetFloat("moveType", (float)state);
    }

    public void SetEmojiState(EEmojiType state)
    {
        m_Animator.SetFloat("emojiType", (float)state);
    }

    /// <summary>
    /// With enemyAttack set, wearing the LightSword cancels the whole call. None skips the
    /// animation and sound but still disables the player and schedules the loss.
    /// </summary>
    public void SetFinishState(EFinishType state, bool enemyAttack = false)
    {
        if (enemyAttack)
        {
            if (CheckAttach(ESpineAttach.LightSword))
                return;
        }

        b_IsFinish = true;
        b_CanMove = false;

        if (state != EFinishType.None)
        {
            m_Animator.SetBool("fall", false);
            // The enum value is passed as a float for the Animator to branch on, e.g. Fire becomes
            // 3.
            m_Animator.SetFloat("finishType", (float)state);
            switch (state)
            {
                case EFinishType.Elect:
                    Common.PlaySoundEffect("Common:electric");
                    break;

                case EFinishType.Fire:
                    Common.PlaySoundEffect("Common:MCdie2");
                    break;

                case EFinishType.Gas:
                    Common.PlaySoundEffect("Common:MCdie3");
                    break;
                // Lose and Stone both fall through to this sound.
                default:
                    Common.PlaySoundEffect("Common:story1_1");
                    break;
            }
        }
        gameObject.layer = LayerMask.NameToLayer("OnlyDefault");
        // Invoke calls GameLose by its name string, so renaming that method breaks the delayed
        // loss without a compile error.
        Invoke("GameLose", 2f);
    }

    /// <summary>
    /// Stops walking, shows victory and pulls leftover treasure toward the player; b_IsFinish stays
    /// false, so pickups still count.
    /// </summary>
    public void SetWinState()
    {
        b_CanMove = false;
        m_Animator.SetBool("victory", true);
        Common.PlaySoundEffect("Common:story1_3");
        StartCoroutine(CollectAllTreature());
    }

    /// <summary>
    /// Each frame every child with a Rigidbody2D slower than 2 gets a continuous force toward the
    /// player; the coroutine ends only when the TreasureCreator's root has no children left.
    /// </summary>
    private IEnumerator CollectAllTreature()
    {
        var root = GameManager.Instance.GetLevelObjController<TreasureCreator>();
        if (root != null)
        {
            yield return new WaitWhile(() =>
            {
                for (int i = 0; i < root.transform.childCount; i++)
                {
                    var rid = root.transform.GetChild(i).GetComponent<Rigidbody2D>();
                    if (rid != null)
                    {
                        if (rid.velocity.magnitude < 2f)
                        {
                            // The direction is normalised, so the pull has magnitude 1 at any
                            // distance.
                            rid.AddForce((transform.position - rid.transform.position).normalized, ForceMode2D.Force);
                        }
                    }
                }
                return root.transform.childCount > 0;
            });
        }
    }

    /// <summary>
    /// Other attachment types only change the flag; victory is cleared so the change is visible.
    /// </summary>
    private void SetAttach(ESpineAttach type, bool isOn)
    {
        if (isOn)
            AttachState |= type;
        else
            AttachState = (AttachState & ~type);

        m_Animator.SetBool("victory", false);
        switch (type)
        {
            case ESpineAttach.Mask:
                m_Animator.SetTrigger(isOn ? "MaskOn" : "MaskOff");
                break;
            case ESpineAttach.LightSword:
                SpineAttachSetting.Instance.SetPlayerAttach(ESpineAttach.LightSword, m_SpineAttach);
                break;
        }
    }

    /// <summary>
    /// True when any bit of type is set in AttachState.
    /// </summary>
    private bool CheckAttach(ESpineAttach type)
    {
        return (AttachState & type) != 0;
    }

    /// <summary>
    /// Reached from both the delayed Invoke and OnDestroy, so it has to tolerate a missing
    /// GameManager.
    /// </summary>
    private void GameLose()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameOver(false);
        }
    }

    /// <summary>
    /// A destroyed object no longer runs its pending Invoke, so a player destroyed while finished
    /// reports the loss here instead.
    /// </summary>
    private void OnDestroy()
    {
        if (b_IsFinish)
            GameLose();
    }

    /// <summary>
    /// When point.right points toward +x, the dot is negative and FlipX becomes true, so
    /// FixedUpdate walks right.
    /// </summary>
    public void SetStartPoint(Transform point)
    {
        if (point == null)
            return;

        ///P1从老家出来时应该向左跑， 老家位在右侧
        var dot = Vector2.Dot(point.right, Vector2.left);
        m_Skeleton.skeleton.FlipX = dot < 0;
    }


    /// <summary>
    /// Faces the target, stores it as movePoint and starts walking at once; while it is set, the
    /// stuck handler hops without turning around.
    /// </summary>
    public void MoveToPoint(Transform point)
    {
        ///p1回老家的方向
        var dot = Vector2.Dot(point.position - transform.position, Vector2.left);
        m_Skeleton.Skeleton.FlipX = dot < 0;
        movePoint = point;
        m_Animator.SetBool("victory", false);
        StartMove(0f, EMoveType.RunNormal);
    }

    /// <summary>
    /// Amazed has no effect; Fear and Happy only set the emoji blend value.
    /// </summary>
    public void TriggerReact(ReactivityTrigger.EReact type)
    {
        switch (type)
        {
            case ReactivityTrigger.EReact.Amazed:
                break;
            case ReactivityTrigger.EReact.Fear:
                SetEmojiState(EEmojiType.Haipa);
                break;
            case ReactivityTrigger.EReact.Happy:
                SetEmojiState(EEmojiType.Happy);
                break;

        }
    }

    /// <summary>
    /// In a level with a TreasureCreator the target is the collected count; otherwise it is met
    /// once no object tagged LevelTarget remains.
    /// </summary>
    public bool IsUnlock
    {
        get
        {
            if (GameManager.Instance.GetLevelObjController<TreasureCreator>() != null)
            {
                return getTreatureNum >= GameManager.TREATURE_NEED;
            }


            if (GameObject.FindGameObjectWithTag("LevelTarget") != null)
            {
                return false;
            }
            return true;
        }

    }

    public bool IsLevelKey => false;
}
