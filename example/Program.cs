// The start: the host's part of a Unity scene (its objects, frames and contacts) on the engine
// stand-in, and a short duel.
using System;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Root of every archer; it carries a Canvas, so ObjectBreakout's search for a Canvas ancestor
    /// ends here.
    /// </summary>
    public static Transform canvas;

    public static void Load()
    {
        // Clears the scene list, routines, pending Destroys and Time.time, so a second Load starts
        // from an empty world.
        PlayerLoop.Unload();
        // The canvas is active and in the scene, so each behaviour wakes as it is added and
        // PlayingSceneController's Awake sets playing to true right here.
        canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(ItemPanelController), typeof(PlayingSceneController)).transform;
        Resources.Add("behit", new AudioClip { name = "behit" });
        Resources.Add("die", new AudioClip { name = "die" });
        // Each prefab is an ordinary root object in the scene, registered in Resources under its
        // name so it can be looked up later.
        prefab("CoinTake", typeof(CoinTakeController));
        prefab("freeze", typeof(FreezeElement));
        prefab("shield", typeof(Collider2D), typeof(ShieldController));
        prefab("Blood", typeof(BloodController));
        prefab("HeadshotTip");
        prefab("HealthUpAnimation");
        // Gravity scale 10 is the factor ArrowController.angleToSpeedToDestination multiplies into
        // its gravity.
        prefab("Arrow", typeof(Rigidbody2D), typeof(Collider2D), typeof(ArrowController)).GetComponent<Rigidbody2D>().gravityScale = 10;
        var superArrow = prefab("SuperArrow", typeof(Rigidbody2D), typeof(Collider2D), typeof(ArrowController));
        superArrow.GetComponent<Rigidbody2D>().gravityScale = 10;
        // Twice the default damage of 30.
        superArrow.GetComponent<ArrowController>().damage = 60;
    }

    static GameObject prefab(string name, params Type[] components)
    {
        var g = child(name, null, 0, 0, components);
        Resources.Add(name, g);
        return g;
    }

    /// <summary>
    /// Always built with a RectTransform; parenting with worldPositionStays false makes (x, y) a
    /// local position, and each component added to an active object in the scene has its Awake
    /// called at once.
    /// </summary>
    static GameObject child(string name, Transform parent, float x, float y, params Type[] components)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector2(x, y);
        foreach (var t in components)
            g.AddComponent(t);
        return g;
    }

    // built inactive, so that each Awake finds the whole archer
    public static StickmanArcherCharacter Archer(string name, string layer, float x, bool facingLeft)
    {
        // The root is created with no components, so deactivating it right afterwards triggers no
        // early Awake.
        var root = child(name, canvas, x, 0);
        root.SetActive(false);
        root.layer = LayerMask.NameToLayer(layer);
        var character = root.AddComponent<StickmanArcherCharacter>();
        character.x2DamageName = new[] { "Head" };
        child("Health", root.transform, 0, 0, typeof(HealthController));
        var stickman = child("Stickman", root.transform, 0, 0, typeof(Animation), typeof(StickmanStartGenerator), typeof(StickmanArcherController));
        stickman.layer = root.layer;
        // An x scale of -1 mirrors everything below the stickman: for B at x 300, a generator at
        // local (20, 50) sits at world (280, 50).
        stickman.transform.localScale = new Vector3(facingLeft ? -1 : 1, 1, 1);
        stickman.GetComponent<StickmanArcherController>().arrowLoadingTime = 0.5f;
        // The 0.3 s Shot clip ends within the four 0.1 s frames that Shoot waits.
        stickman.GetComponent<Animation>()["Shot"].length = 0.3f;
        var body = child("Body", stickman.transform, 0, 0, typeof(Collider2D), typeof(Rigidbody2D), typeof(StickmanCollisionController));
        var head = child("Head", stickman.transform, 0, 80, typeof(Collider2D), typeof(Rigidbody2D), typeof(StickmanCollisionController), typeof(HingeJoint2D));
        // StickmanStartGenerator.resetHingeJoint2D reads connectedBody, so the head joint needs
        // this link.
        head.GetComponent<HingeJoint2D>().connectedBody = body.GetComponent<Rigidbody2D>();
        // One generator with identifier 0 holds Arrow; two with identifier 1 hold SuperArrow,
        // angled 5 degrees either way.
        generator(stickman.transform, 0, "Arrow", 0);
        generator(stickman.transform, 1, "SuperArrow", -5);
        generator(stickman.transform, 1, "SuperArrow", 5);
        // Disabled behaviours get Awake but no Start or Update from PlayerLoop.Tick, so the
        // breakout stays where it is for now.
        child("Breakout", stickman.transform, 0, 0, typeof(ObjectBreakout)).GetComponent<ObjectBreakout>().enabled = false;
        // Activation wakes the root and then its children depth first, calling each behaviour's
        // Awake once with the whole tree in place.
        root.SetActive(true);
        return character;
    }

    static void generator(Transform stickman, int identifier, string arrow, float angleOffset)
    {
        var g = child("Generator", stickman, 20, 50, typeof(WeaponIdentifier), typeof(WeaponGenerator));
        g.GetComponent<WeaponIdentifier>().identifier = identifier;
        g.GetComponent<WeaponGenerator>().arrowPrefab = Resources.Load(arrow, typeof(RectTransform)) as RectTransform;
        g.GetComponent<WeaponGenerator>().angleOffset = angleOffset;
    }

    // frames of 0.1 s
    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            PlayerLoop.Tick(0.1f);
    }

    // pulls, shoots at point at 10 degrees, waits for the Shot clip and gives the newest arrow
    public static ArrowController Shoot(StickmanArcherCharacter archer, Vector2 point)
    {
        archer.archer.bowling(1, 1);
        archer.archer.shot(1, 10, point);
        Run(4);
        // Live components come in the order their objects were created, so the arrow spawned by
        // this shot is last.
        var arrows = UnityEngine.Object.FindObjectsOfType<ArrowController>();
        return arrows[arrows.Length - 1];
    }

    // the arrow touches the part at its position
    public static ArrowController Hit(StickmanArcherCharacter archer, Transform part)
    {
        var arrow = Shoot(archer, part.position);
        // The contact is reported directly at the part's position instead of waiting for the arrow
        // to fly there.
        Physics2D.Contact(arrow.GetComponent<Collider2D>(), part.GetComponent<Collider2D>(), part.position);
        return arrow;
    }
}

public static class Program
{
    public static void Main()
    {
        Scene.Load();
        var a = Scene.Archer("A", "StickmanA", -300, false);
        var b = Scene.Archer("B", "StickmanB", 300, true);
        b.dieforCoin = true;
        // The first frame runs Start of every awoken, enabled behaviour before any shot.
        Scene.Run(1);
        foreach (var part in new[] { "Head", "Body" })
        {
            // Head first, then Body; Find matches only direct children of the stickman by name.
            Scene.Hit(a, b.archer.transform.Find(part));
            // HeadshotTip is looked for among B's direct children.
            Console.WriteLine("A hits B's " + part + ": B's health " + b.health.currentHealth + ", headshot: " + (b.transform.Find("HeadshotTip") != null) + ", B alive: " + b.archer.alive);
            // Ten frames let one second pass between the hits.
            Scene.Run(10);
        }
        // The sum of cost from every CoinTakeController that reached Start.
        Console.WriteLine("coins taken: " + CoinTakeController.coinTaken);
    }
}
