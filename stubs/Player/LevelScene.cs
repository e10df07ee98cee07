// Stand-in for the level scenes: the scenes themselves are not written, so every level is built
// here as one small level, the same whichever level loads it. A GameManager with one stage; the
// hero at x=0 walking right at 2 units a second; a key pin named "Plug" above the way; a target at
// x=4 and a fire at x=14. The hero takes the target at about 1.5 s and burns at about 6.5 s (the
// loss follows 2 s later). A pin counts 1.9 s after its click, so a click in the first 4.5 s wins.
using Spine.Unity;
using UnityEngine;

public static class LevelScene
{
    public static void Build()
    {
        GameObject level = new GameObject("Level");
        Transform startPoint = Child(level, "StartPoint").transform;

        PlugSlideUnit plug = BuildPlug(level);

        // The target the hero must reach: a body of its own that the hero runs into.
        GameObject target = Child(level, "LevelTarget");
        target.tag = "LevelTarget";
        target.transform.position = new Vector3(4f, 0f, 0f);
        target.AddComponent<Rigidbody2D>();
        target.AddComponent<BoxCollider2D>().size = Vector2.one;

        // The fire beyond it: a trigger on a body that does not move.
        GameObject fire = Child(level, "Fire");
        fire.tag = "Hot";
        fire.transform.position = new Vector3(14f, 0f, 0f);
        fire.AddComponent<Rigidbody2D>().isKinematic = true;
        BoxCollider2D fireBox = fire.AddComponent<BoxCollider2D>();
        fireBox.size = Vector2.one;
        fireBox.isTrigger = true;

        BuildHero();

        GameObject root = new GameObject("GameManager");
        root.SetActive(false);
        GameManager manager = root.AddComponent<GameManager>();
        manager.m_Stages = new[] { new GameManager.LevelStage { Root = level.transform, Point = startPoint } };
        manager.m_PlugHintStep = new PlugUnitBase[] { plug };
        root.SetActive(true);
    }

    /// <summary>
    /// The key pin: its slide 4 wide along x, the pin itself (RootPlug) at the left end.
    /// </summary>
    private static PlugSlideUnit BuildPlug(GameObject level)
    {
        GameObject go = new GameObject("Plug");
        go.transform.SetParent(level.transform);
        go.transform.position = new Vector3(2f, 3f, 0f);
        go.SetActive(false);
        GameObject rootPlug = Child(go, "RootPlug");
        rootPlug.transform.localPosition = new Vector3(-1.3f, 0f, 0f);
        rootPlug.AddComponent<BoxCollider2D>().size = new Vector2(1.7f, 0.5f);
        SpriteRenderer slide = Child(go, "Slide").AddComponent<SpriteRenderer>();
        slide.size = new Vector2(4f, 1f);
        Child(go, "Anim").AddComponent<Animation>();

        PlugSlideUnit plug = go.AddComponent<PlugSlideUnit>();
        plug.IsKey = true;
        plug.RootPlug = rootPlug.transform;
        plug.SpriteSlide = slide;
        go.SetActive(true);
        return plug;
    }

    /// <summary>
    /// The hero: body and box on the root, the animated skeleton on a child.
    /// </summary>
    private static void BuildHero()
    {
        GameObject hero = new GameObject("Player");
        hero.SetActive(false);
        hero.tag = "Player";
        hero.layer = LayerMask.NameToLayer("Character");
        hero.AddComponent<Rigidbody2D>();
        hero.AddComponent<BoxCollider2D>().size = Vector2.one;
        GameObject spine = Child(hero, "Spine");
        spine.AddComponent<Animator>();
        spine.AddComponent<SkeletonAnimator>();
        spine.AddComponent<SpineAttachmentChange>();
        hero.AddComponent<PlayerController>();
        hero.SetActive(true);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
