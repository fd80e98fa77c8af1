/*
 * Runs one stickman archer character: Awake loads sounds and prefab templates from Resources,
 * finds the child Health and Stickman components, and subscribes to their events. Hits arrive
 * through a CharacterDamageReceiver added to the Stickman child, which calls beHit. beHit scales
 * the damage, spawns blood and lowers health. When the health reaches its onDie event, die()
 * builds a body and force from the last recorded collision and passes them to the archer. Item
 * pickups either apply at once or go to the item panel, depending on forceUseItem. Awake must run
 * before Start, because Start uses the archer found in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StickmanArcherCharacter : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of every die(Rigidbody2D, Vector2) call that gets past the alive check,
    /// including calls for immortal characters.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent onDie = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent onFreeze = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent onUnfreeze = new UnityEvent();
    /// <summary>
    /// A negative value keeps the GameObject after death, because die() destroys it only when this
    /// is zero or more.
    /// </summary>
    public float destroyDelay = 0f;
    public bool forceUseItem = true;
    /// <summary>
    /// Names compared with the hit collider and with its parent. A match triples the damage in
    /// beHit and marks the hit as a headshot.
    /// </summary>
    public string[] x2DamageName;
    [System.NonSerialized]
    public HealthController health = null;

    Transform healthUpAnimationPrefab;
    [System.NonSerialized]
    public StickmanArcherController archer = null;
    FreezeElement freeze;
    ShieldController shield;
    CoinTakeController coinTakePrefab;
    public bool immortal = false;
    public bool dieforCoin = false;
    public float automaticStickmanStartBowing = 0.3f;

    /// <summary>
    /// Serializes addShield and beHit so a shield swap and a damage step do not interleave.
    /// </summary>
    object locker = new object();
    bool _freeze = false;
    public bool freezeBool
    {
        get { return _freeze; }
        // The archer animator is disabled while frozen. The events fire before _freeze changes, so
        // a listener that reads freezeBool still sees the old value.
        set
        {
            archer.anim.enabled = !value;
            if (value)
                onFreeze.Invoke();
            else
                onUnfreeze.Invoke();
            _freeze = value;
        }
    }

    bool headShot = false;
    RectTransform bloodParticle;
    Transform headshotTipPrefab;
    AudioClip beHitClip, dieClip;
    AudioSource audioSource;
    Collision2D lastHit;
    void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.volume = 1f;

        beHitClip = Resources.Load("behit", typeof(AudioClip)) as AudioClip;
        dieClip = Resources.Load("die", typeof(AudioClip)) as AudioClip;

        // These templates are kept only so they can be instantiated later as children or effects.
        coinTakePrefab = (Resources.Load("CoinTake", typeof(Transform)) as Transform).GetComponent<CoinTakeController>();
        freeze = (Resources.Load("freeze", typeof(Transform)) as Transform).GetComponent<FreezeElement>();
        shield = (Resources.Load("shield", typeof(Transform)) as Transform).GetComponent<ShieldController>();

        health = transform.Find("Health").GetComponent<HealthController>();
        archer = transform.Find("Stickman").GetComponent<StickmanArcherController>();

        bloodParticle = Resources.Load("Blood", typeof(RectTransform)) as RectTransform;
        headshotTipPrefab = Resources.Load("HeadshotTip", typeof(Transform)) as Transform;
        healthUpAnimationPrefab = Resources.Load("HealthUpAnimation", typeof(Transform)) as Transform;

        archer.onArrowTriggerEnter.AddListener(OnArrowTriggerEnter);
        health.onDie.AddListener(delegate
        {
            die();
        });

        // The receiver is attached at runtime, so beHit is reached only through its onBeHit event.
        archer.gameObject.AddComponent<CharacterDamageReceiver>().onBeHit.AddListener(beHit);
    }

    void Start()
    {
        onUnfreeze.AddListener(archer.idle);

        // Stops every UI image under the character from catching raycasts.
        foreach (var i in GetComponentsInChildren<Image>())
            i.raycastTarget = false;
    }

    void OnArrowTriggerEnter(GameObject g, Collider2D col)
    {
        // A health item always restores up to maximumHealth, whatever forceUseItem is set to. The
        // owner is still set even when addHealth declines because health is already full.
        if (col.GetComponent<HealthItemController>())
        {
            var hi = col.GetComponent<HealthItemController>();
            hi.setOwner(gameObject);
            addHealth(health.maximumHealth);
        }
        else
        {
            var itemPanel = FindObjectOfType<ItemPanelController>();

            // The item type is chosen by substring of the lowercased name, tested in the order
            // shield, health, freeze, superarrow. For example, "SuperArrowShield" counts as a
            // shield. A name that matches none of these is ignored.
            var name = col.transform.name.ToLower();
            float duration = 0.7f;
            // The pickup is destroyed even when its effect declines, for example addHealth at full
            // health or superArrow while one is already held.
            if (forceUseItem)
            {
                if (name.Contains("shield"))
                {
                    addShield(true, 5);
                    Destroy(col.gameObject);
                }
                else if (name.Contains("health"))
                {
                    addHealth(100);
                    Destroy(col.gameObject);
                }
                else if (name.Contains("freeze"))
                {
                    freezeEnemy(true);
                    Destroy(col.gameObject);
                }
                else if (name.Contains("superarrow"))
                {
                    superArrow();
                    Destroy(col.gameObject);
                }
            }
            else
            {
                // Without forceUseItem the panel receives the item transform along with the 0.7
                // duration.
                if (name.Contains("shield"))
                    itemPanel.takeShieldItem(col.transform, duration);
                else if (name.Contains("health"))
                    itemPanel.takeHealthItem(col.transform, duration);
                else if (name.Contains("freeze"))
                    itemPanel.takeFreezeItem(col.transform, duration);
                else if (name.Contains("superarrow"))
                    itemPanel.takeSuperArrowItem(col.transform, duration);
            }
        }
    }

    void beHitSoundPlay(bool dieSound = false)
    {
        // Once the archer is dead no sound plays. die() therefore plays its own sound before
        // archer.die runs.
        if (!archer.alive)
            return;
        audioSource.time = 0;
        audioSource.clip = dieSound ? dieClip : beHitClip;
        audioSource.Play();
    }

    /// <summary>
    /// Treats a different GameObject layer as the enemy side. Returns true if at least one other
    /// character accepted the freeze.
    /// </summary>
    public bool freezeEnemy(bool isForce = false)
    {
        if (!archer.alive)
            return false;

        bool ret = false;
        var allChara = FindObjectsOfType<StickmanArcherCharacter>();
        foreach (var i in allChara)
        {
            if (i != this)
            {
                if (!i.gameObject.layer.Equals(gameObject.layer))
                    if (i.addFreeze(isForce))
                        ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Without force, the call refuses when any child ShieldController already exists. With force,
    /// the old shield is replaced and its timer restarts at _duration.
    /// </summary>
    public bool addShield(bool force = false, float _duration = 5)
    {
        lock (locker)
        {
            if (!archer.alive)
                return false;

            var s = transform.GetComponentInChildren<ShieldController>();
            if (s != null)
                if (!force)
                    return false;

            // Destroys the whole GameObjects that hold the shields, not just the components.
            destroyComponent(typeof(ShieldController));

            var shi = Instantiate(shield.transform, transform, false).GetComponent<ShieldController>();
            shi.duration = _duration;
        }
        return true;
    }

    /// <summary>
    /// The check reads freezeBool, but this method does not set it. Forcing replaces any existing
    /// freeze objects.
    /// </summary>
    public bool addFreeze(bool isForce = false)
    {
        if (!archer.alive)
            return false;

        if (!isForce)
            if (freezeBool)
                return false;

        destroyComponent(typeof(FreezeElement));

        Instantiate(freeze.transform, transform, false);

        return true;
    }

    /// <summary>
    /// Works only below maximum health; the amount goes straight to the HealthController. The
    /// animation is parented to the nearest Canvas, placed at the top-centre of the archer's rect,
    /// and removed after 5 seconds.
    /// </summary>
    public bool addHealth(float health)
    {
        if (!archer.alive)
            return false;

        if (this.health.currentHealth < this.health.maximumHealth)
        {
            this.health.addHealth(health);
            var ani = GameObject.Instantiate(healthUpAnimationPrefab, UniGOFunc.getParent(transform, typeof(Canvas)), false);
            ani.position = archer.transform.TransformPoint(new Vector2(archer.rectTransform.rect.center.x, archer.rectTransform.rect.max.y));
            Destroy(ani.gameObject, 5);
            return true;
        }

        return false;
    }

    public bool superArrow()
    {
        if (!archer.alive)
            return false;

        // Only one super arrow can be held at a time.
        if (archer.superArrow > 0)
            return false;

        archer.addSuperArrow(1);
        return true;
    }

    void beHit(float v, Collision2D args)
    {
        lock (locker)
        {
            if (args != null)
            {
                if (UniversalFunc.isExist(args.collider.transform.name, x2DamageName) ||
                    UniversalFunc.isExist(args.collider.transform.parent.name, x2DamageName))
                {
                    // For example, 20 damage to a named part becomes 60.
                    v *= 3;
                    headShotTip();
                    headShot = true;
                }
            }
            // Stored even when args is null, so a hit without a collision makes die() fall back to
            // its fixed force.
            lastHit = args;
            if (args != null)
            {
                var newBlood = UniGOFunc.Instantiate(bloodParticle, args.contacts[0].point, Quaternion.identity, args.collider.transform);
                var blood = newBlood.GetComponent<BloodController>();
                // Points the blood opposite the collision velocity, mirrored according to the way
                // the archer faces.
                blood.transform.rotation = Quaternion.FromToRotation(new Vector2(1, 0), (archer.transform.localScale.x < 0 ? 1 : -1) * -UniGOFunc.collisionVelocity(args));
                // A lethal hit gets 0.13 seconds of emission instead of 0.12. The rate scale is
                // linear in damage: 70 damage gives 1.0 and 140 gives 2.0.
                blood.duration = health.currentHealth - v <= 0 ? 0.13f : 0.12f;
                blood.rateOverTimeScale = 2 * v / 140;
                Destroy(newBlood.gameObject, blood.duration + blood.lifeTime);
            }

            // Only survivable hits play the hit sound; a lethal hit relies on the die sound.
            // Health is lowered last, so any death it triggers sees lastHit and headShot already
            // updated.
            if (health.currentHealth - v > 0)
                beHitSoundPlay();
            archer.beHit();
            health.addHealth(-v);
        }
    }
    public void headShotTip()
    {
        // Placed 30 units beyond the left or right edge of this character's rect, chosen by the
        // archer's scale sign, at the rect's top edge.
        var ht = UniGOFunc.Instantiate(headshotTipPrefab, transform);
        var r = GetComponent<RectTransform>();
        if (archer.transform.localScale.x < 0)
        {
            ht.position = r.TransformPoint(new Vector2(r.rect.min.x - 30, r.rect.max.y));
        }
        else
        {
            ht.position = r.TransformPoint(new Vector2(r.rect.max.x + 30, r.rect.max.y));
        }
    }

    public void die()
    {
        // Removes shield and freeze objects before anything else happens.
        destroyComponent(typeof(ShieldController));
        destroyComponent(typeof(FreezeElement));

        if (lastHit != null)
        {
            var dieBody = lastHit.rigidbody;
            var contactV = (Vector2)lastHit.collider.transform.TransformPoint(lastHit.collider.GetComponent<RectTransform>().rect.center);
            var localV = (Vector2)archer.transform.InverseTransformPoint(contactV);
            float downPercentage = (localV.y - archer.rectTransform.rect.min.y) / (archer.rectTransform.rect.max.y - archer.rectTransform.rect.min.y);
            // The force is the reversed collision velocity plus 50 upward, scaled at random by 1
            // to 1.7. For example, a velocity of (100,0) gives between (-100,50) and (-170,85).
            var force = UnityEngine.Random.Range(1, 1.7f) * (-UniGOFunc.collisionVelocity(lastHit) + new Vector2(0, 50));

            die(dieBody, force);
        }
        else
        {
            // With no recorded collision there is no body to push, and a fixed (50,50) force is
            // used.
            die(null, new Vector2(50, 50));
        }
    }

    public void die(Rigidbody2D dieBody, Vector2 dieForce)
    {
        // Stops a second death, for example when the health reduction below raises onDie again.
        if (!archer.alive)
            return;

        // An immortal character has alive reset to true, loses nothing and is not destroyed, yet
        // onDie still fires.
        if (!immortal)
        {
            stopMove();
            beHitSoundPlay(true);

            // The true argument also reaches inactive children.
            foreach (var i in GetComponentsInChildren<ObjectBreakout>(true))
                i.enabled = true;

            // Halts the archer's pending coroutines and invokes before its death runs.
            archer.StopAllCoroutines();
            archer.CancelInvoke();
            archer.die(dieBody, dieForce);
            health.addHealth(-health.maximumHealth);

            // A coin is dropped only when dieforCoin is set and the scene is playing. It appears
            // 35 units above the archer's top-centre and is worth 15 after a headshot, otherwise
            // 10.
            if (dieforCoin)
                if (PlayingSceneController.playing)
                {
                    var coin = UniGOFunc.Instantiate(coinTakePrefab.transform, UniGOFunc.getParent(transform, typeof(Canvas))).GetComponent<CoinTakeController>();
                    coin.transform.position = archer.rectTransform.TransformPoint(new Vector2(archer.rectTransform.rect.center.x, archer.rectTransform.rect.max.y) + new Vector2(0, 35));

                    if (headShot)
                        coin.cost = 15;
                    else
                        coin.cost = 10;
                }

            if (destroyDelay >= 0)
                Destroy(transform.gameObject, destroyDelay);
        }
        else
        {
            archer.alive = true;
        }

        onDie.Invoke();
    }

    /// <summary>
    /// Searches children as well as this object and destroys each owning GameObject.
    /// </summary>
    void destroyComponent(Type t)
    {
        foreach (var i in transform.GetComponentsInChildren(t))
            Destroy(i.gameObject);
    }

    /// <summary>
    /// Checks only this GameObject, not its children, and removes MovableObject and iTween
    /// components so that motion stops.
    /// </summary>
    void stopMove()
    {
        foreach (var i in GetComponents<MovableObject>())
            Destroy(i);
        foreach (var i in GetComponents<iTween>())
            Destroy(i);
    }
}
