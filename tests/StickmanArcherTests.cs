using System.Linq;
using UnityEngine;
using Xunit;

// From the example's scene: archer A (StickmanA) facing archer B (StickmanB), 100 health each;
// an Arrow does 30 damage.
public class StickmanArcherTests
{
    StickmanArcherCharacter a, b;

    /// <summary>
    /// xUnit creates a new instance for each test, so Scene.Load runs before every test, but
    /// statics outside the scene, such as CoinTakeController.coinTaken, can carry over between
    /// tests.
    /// </summary>
    public StickmanArcherTests()
    {
        Scene.Load();
        a = Scene.Archer("A", "StickmanA", -300, false);
        b = Scene.Archer("B", "StickmanB", 300, true);
        Scene.Run(1);
    }

    static Transform part(StickmanArcherCharacter character, string name)
    {
        return character.archer.transform.Find(name);
    }

    /// <summary>
    /// Trigger colliders make Physics2D.Contact send OnTriggerEnter2D with the other collider
    /// instead of building a Collision2D.
    /// </summary>
    static Collider2D[] items(params string[] names)
    {
        var colliders = names.Select(n => new GameObject(n, typeof(Collider2D)).GetComponent<Collider2D>()).ToArray();
        foreach (var c in colliders)
            c.isTrigger = true;
        return colliders;
    }

    [Fact]
    public void AHeadHitCountsThreeTimesWithBloodSoundAnimationAndTip()
    {
        var head = part(b, "Head");
        Scene.Hit(a, head);
        // A head hit counts 30 × 3 = 90, so 100 - 90 leaves 10.
        Assert.Equal(10, b.health.currentHealth);
        Assert.NotNull(b.transform.Find("HeadshotTip"));
        // The Blood child of the head must share the head's x within two decimals.
        Assert.Equal(head.position.x, head.Find("Blood").position.x, 2);
        Assert.True(b.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("behit", b.GetComponent<AudioSource>().clip.name);
        Assert.True(b.archer.anim.IsPlaying("beHit"));
    }

    [Fact]
    public void APartCountsThreeTimesOnlyWhenItOrItsParentIsNamed()
    {
        // A plain body hit takes 30 and leaves 70. After "Stickman" is listed in x2DamageName the
        // same hit counts three times, and 70 - 90 would be -20, so the expected 0 also shows that
        // health stops at zero.
        Scene.Hit(a, part(b, "Body"));
        Assert.Equal(70, b.health.currentHealth);
        b.x2DamageName = new[] { "Stickman" };
        Scene.Run(10);
        Scene.Hit(a, part(b, "Body"));
        Assert.Equal(0, b.health.currentHealth);
    }

    [Fact]
    public void DeathTurnsOnTheRagdollDropsACoinAndDestroysAllButTheImmortal()
    {
        // Archer a is immortal and at 20 after losing 80, so b's 30-damage hit must not kill it,
        // and the later a.archer.alive check depends on that.
        a.immortal = true;
        a.health.addHealth(-80);
        Scene.Hit(b, part(a, "Body"));
        bool died = false;
        b.onDie.AddListener(() => died = true);
        b.dieforCoin = true;
        // coinTaken is static and can outlive a test, so the expected gain of 10 is measured from
        // this reading.
        int coins = CoinTakeController.coinTaken;
        b.health.addHealth(-80);
        var body = part(b, "Body").GetComponent<Rigidbody2D>();
        var joint = part(b, "Head").GetComponent<HingeJoint2D>();
        // Before death the head joint is off and the body is kinematic. The hit that takes b from
        // 20 past zero must turn on the joint, make the body dynamic and give it velocity.
        Assert.True(!joint.enabled && body.isKinematic);
        Scene.Hit(a, body.transform);
        Assert.True(died && a.archer.alive && !b.archer.alive);
        Assert.True(joint.enabled && !body.isKinematic && body.velocity.magnitude > 0);
        Assert.Equal(80, joint.connectedAnchor.y, 2);
        Assert.Equal("die", b.GetComponent<AudioSource>().clip.name);
        Scene.Run(1);
        Assert.NotNull(Scene.canvas.Find("Breakout"));
        Assert.Equal(coins + 10, CoinTakeController.coinTaken);
        // Unity objects convert to false once destroyed, so this means a survived and b was
        // removed.
        Assert.True(a && !b);
    }

    [Fact]
    public void AnArrowUsesTheItemsItTouches()
    {
        // Each Contact sends OnTriggerEnter2D both ways, to the arrow with the item and to the
        // item with the arrow.
        var arrow = Scene.Shoot(a, Vector2.zero).GetComponent<Collider2D>();
        var potion = items("Potion")[0];
        potion.gameObject.AddComponent<HealthItemController>();
        a.health.addHealth(-50);
        Physics2D.Contact(arrow, potion, Vector2.zero);
        Assert.Equal(100, a.health.currentHealth);
        a.health.addHealth(-50);
        var used = items("Shield", "Health", "Freeze", "SuperArrow");
        foreach (var i in used)
            Physics2D.Contact(arrow, i, Vector2.zero);
        Assert.NotNull(a.GetComponentInChildren<ShieldController>());
        Assert.Equal(100, a.health.currentHealth);
        Assert.Equal(1, a.archer.superArrow);
        // The freeze reaches b only after a step, while the shield, healing and super arrow count
        // show at once.
        Scene.Run(1);
        Assert.True(b.freezeBool);
        // The predicate relies on destroyed objects converting to false, so every used item, the
        // potion included, must be gone.
        Assert.DoesNotContain(used.Append(potion), i => i);
    }

    [Fact]
    public void WithoutForceUseItemTheItemsGoToThePanel()
    {
        // With forceUseItem off, each touched item adds one to its panel count and none is
        // applied, so no shield appears.
        a.forceUseItem = false;
        var arrow = Scene.Shoot(a, Vector2.zero).GetComponent<Collider2D>();
        var taken = items("Shield", "Health", "Freeze", "SuperArrow");
        foreach (var i in taken)
            Physics2D.Contact(arrow, i, Vector2.zero);
        var panel = Object.FindObjectOfType<ItemPanelController>();
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { panel.shieldItem, panel.healthItem, panel.freezeItem, panel.superArrowItem });
        Assert.Null(a.GetComponentInChildren<ShieldController>());
        Scene.Run(8);
        Assert.DoesNotContain(taken, i => i);
    }

    [Fact]
    public void AShieldIsOneAtATimeLetsItsOwnersArrowsThroughAndEnds()
    {
        // A second shield is refused while one exists.
        Assert.True(a.addShield());
        Assert.False(a.addShield());
        var shield = a.GetComponentInChildren<ShieldController>().GetComponent<Collider2D>();
        var arrow = Scene.Shoot(a, new Vector2(300, 80));
        Physics2D.Contact(arrow.GetComponent<Collider2D>(), shield, Vector2.zero);
        // An arrow from the shield's owner passes the shield and is expected to stay a child of
        // the canvas instead of sticking to it.
        Assert.Same(Scene.canvas, arrow.transform.parent);
        Scene.Run(50);
        Assert.False(shield);
    }

    [Fact]
    public void AFreezeStopsTheEnemiesUntilItEndsAndAForcedOneReplacesIt()
    {
        // The expected result is two freezes and one unfreeze, because the forced freeze replaces
        // the running one without ending it and only the final expiry raises onUnfreeze.
        int frozen = 0, unfrozen = 0;
        b.onFreeze.AddListener(() => frozen++);
        b.onUnfreeze.AddListener(() => unfrozen++);
        // Ally C uses a's prefab and flag, so the freeze must leave it alone.
        var ally = Scene.Archer("C", "StickmanA", -200, false);
        Assert.True(a.freezeEnemy());
        Scene.Run(20);
        Assert.True(b.freezeBool && !b.archer.anim.enabled && !ally.freezeBool);
        // A second normal freeze is refused while one runs, and freezeEnemy(true) overrides that.
        Assert.False(a.freezeEnemy());
        Assert.True(a.freezeEnemy(true));
        Scene.Run(20);
        // Only one FreezeElement is left on b after the forced freeze.
        Assert.Single(b.GetComponentsInChildren<FreezeElement>());
        Assert.True(b.freezeBool);
        Scene.Run(20);
        // b is still frozen at 40 steps because the forced freeze restarted at 20. By 60 it has
        // ended, the animation is enabled again and Idle plays.
        Assert.True(!b.freezeBool && b.archer.anim.enabled && b.archer.anim.IsPlaying("Idle"));
        Assert.Equal((2, 1), (frozen, unfrozen));
    }

    [Fact]
    public void HealingWorksOnlyBelowTheMaximumWithTheHealthUpAnimation()
    {
        // At full health healing is refused, and from 50 a heal of 30 gives 80.
        Assert.False(b.addHealth(10));
        b.health.addHealth(-50);
        Assert.True(b.addHealth(30));
        Assert.Equal(80, b.health.currentHealth);
        Assert.NotNull(Scene.canvas.Find("HealthUpAnimation"));
    }

    [Fact]
    public void ASuperArrowIsOneAtATimeAndShootsFromTheWeapon1Generators()
    {
        // A second super arrow is refused while one is pending, and the next shot is expected to
        // yield two arrows named SuperArrow.
        Assert.True(a.superArrow());
        Assert.False(a.superArrow());
        Scene.Shoot(a, new Vector2(300, 80));
        var arrows = Object.FindObjectsOfType<ArrowController>();
        Assert.Equal(new[] { "SuperArrow", "SuperArrow" }, arrows.Select(arrow => arrow.name));
        // The archer must carry exactly one WeaponIdentifier, with identifier 0.
        Assert.Equal(new[] { 0 }, a.archer.GetComponentsInChildren<WeaponIdentifier>().Select(w => w.identifier));
    }

    [Fact]
    public void PullingTheBowSetsTheBowingAndPullingTimes()
    {
        bool pulled = false;
        a.archer.onBowPulling.AddListener(() => pulled = true);
        // bowling takes the pulling time first and the bowing time second, so 0.4 goes to Pulling
        // and 0.7 to Bowing.
        a.archer.bowling(0.4f, 0.7f);
        Assert.True(pulled && a.archer.anim.IsPlaying("Pulling"));
        Assert.Equal(0.7f, a.archer.anim["Bowing"].normalizedTime);
        Assert.Equal(0.4f, a.archer.anim["Pulling"].normalizedTime);
    }

    [Fact]
    public void AnArrowFliesThroughThePointOrAtBowRatioAndAnEmptyBowGoesIdle()
    {
        var point = new Vector2(300, 80);
        // No arrow exists after 2 steps but one does after 4, and it sits on layer ArrowA.
        a.archer.shot(1, 10, point);
        Scene.Run(2);
        Assert.Empty(Object.FindObjectsOfType<ArrowController>());
        Scene.Run(2);
        var arrow = Object.FindObjectOfType<ArrowController>();
        Assert.Equal(LayerMask.NameToLayer("ArrowA"), arrow.gameObject.layer);
        var body = arrow.GetComponent<Rigidbody2D>();
        var d = point - (Vector2)arrow.transform.position;
        // t is the flight time to the point's x. The height the ballistic formula gives at t must
        // match the point's y within one decimal, so the launch velocity is aimed through the
        // point.
        float t = d.x / body.velocity.x;
        Assert.Equal(d.y, body.velocity.y * t + Physics2D.gravity.y * body.gravityScale * t * t / 2, 1);
        // Shooting again right away must not start the Shot animation.
        a.archer.shot(1, 10, point);
        Assert.False(a.archer.anim.IsPlaying("Shot"));
        Scene.Run(6);
        // This shot is checked only by speed, so the second arrow found must move at 500 within
        // one decimal whatever the point.
        a.archer.shot(0.5f, 10, new Vector2(-600, 0));
        Scene.Run(4);
        Assert.Equal(500, Object.FindObjectsOfType<ArrowController>()[1].GetComponent<Rigidbody2D>().velocity.magnitude, 1);
    }

    [Fact]
    public void AnArrowThatHitsACharacterSticksIsKeptAndDamagesIt()
    {
        float damage = 0;
        // onArrowHit passes the damage first, and the 30 it reports matches the drop from 100 to
        // 70.
        a.archer.onArrowHit.AddListener((d, arrow, coll) => damage = d);
        var body = part(b, "Body");
        var hit = Scene.Hit(a, body);
        Assert.Equal(30, damage);
        // An arrow that hits becomes a child of the body part it struck.
        Assert.Same(body, hit.transform.parent);
        Assert.Equal(70, b.health.currentHealth);
        Scene.Run(10);
        var missed = Scene.Shoot(a, Vector2.zero);
        // The rock is not a trigger, so the missed arrow gets OnCollisionEnter2D. After 60 steps
        // the missed arrow must be gone while the stuck one remains.
        Physics2D.Contact(missed.GetComponent<Collider2D>(), new GameObject("Rock", typeof(Collider2D)).GetComponent<Collider2D>(), Vector2.zero);
        Scene.Run(60);
        Assert.True(hit && !missed);
    }

    [Fact]
    public void TheAnimationsPlayOnTheirLayers()
    {
        // The stub's Play stops only states on the played state's layer, so Idle, beHit and
        // WalkToWard all playing means they sit on different layers. The walk clips share one
        // layer and replace each other.
        var anim = a.archer.anim;
        a.archer.idle();
        a.archer.beHit();
        a.archer.walkToWard();
        Assert.True(anim.IsPlaying("Idle") && anim.IsPlaying("beHit") && anim.IsPlaying("WalkToWard"));
        a.archer.walkBackWard();
        Assert.True(anim.IsPlaying("WalkBackWard") && !anim.IsPlaying("WalkToWard"));
        a.archer.walkStop();
        Assert.True(anim.IsPlaying("WalkStop") && !anim.IsPlaying("WalkBackWard"));
    }

    [Fact]
    public void AHardBlowToABodyPartDrawsBloodGrowingWithItAndASoftOneNone()
    {
        // The three blows are 100 at mass 1, 500 at mass 0.25 and 500 at mass 2, and only the last
        // draws blood, so mass matters and speed alone does not decide.
        var body = part(b, "Body").GetComponent<Collider2D>();
        var rock = new GameObject("Rock", typeof(Collider2D), typeof(Rigidbody2D));
        rock.GetComponent<Rigidbody2D>().velocity = new Vector2(100, 0);
        Physics2D.Contact(rock.GetComponent<Collider2D>(), body, new Vector2(300, 10));
        Assert.Null(Scene.canvas.Find("Blood"));
        rock.GetComponent<Rigidbody2D>().velocity = new Vector2(500, 0);
        rock.GetComponent<Rigidbody2D>().mass = 0.25f;
        Physics2D.Contact(rock.GetComponent<Collider2D>(), body, new Vector2(300, 10));
        Assert.Null(Scene.canvas.Find("Blood"));
        rock.GetComponent<Rigidbody2D>().mass = 2;
        Physics2D.Contact(rock.GetComponent<Collider2D>(), body, new Vector2(300, 10));
        var blood = Scene.canvas.Find("Blood");
        Assert.Equal(1.917f, blood.GetComponent<BloodController>().rateOverTimeScale, 3);
        // The blood is placed at the contact point's height of 10.
        Assert.Equal(10, blood.position.y, 2);
    }
}
