/*
 * Drives one archer's animation layers, weapon selection and arrow firing, and turns the archer
 * into a physics ragdoll when it dies. Start sets clip layers and weights, finds the owning
 * StickmanArcherCharacter and activates the weapon group that matches the superArrow count. A shot
 * plays the shot clip. After the clip's length, a coroutine spawns an arrow from each active
 * WeaponGenerator, hides that generator until reloadArrow re-enables it, and uses up one super
 * arrow, which may switch the weapon group. Arrow hits and trigger contacts are relayed through
 * the public UnityEvents, and hits under a CharacterDamageReceiver pass their damage to it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class StickmanArcherController : MonoBehaviour
{
    /// <summary>
    /// The subclass is serializable, which lets this two-argument event (arrow object and the
    /// collider it entered) be wired in the Inspector.
    /// </summary>
    [System.Serializable]
    public class TriggerEvent2D : UnityEvent<GameObject, Collider2D> { }
    /// <summary>
    /// Raised when any spawned arrow enters a trigger; genNewArrow hooks it up for each arrow.
    /// </summary>
    public TriggerEvent2D onArrowTriggerEnter = new TriggerEvent2D();
    public UnityEvent onBowPulling = new UnityEvent();
    /// <summary>
    /// Raised on every arrow hit, before that arrow's ColliderCallbackInterface components are
    /// destroyed.
    /// </summary>
    public ArrowController.ArrowEvent onArrowHit = new ArrowController.ArrowEvent();

    /// <summary>
    /// Seconds after an arrow spawns before the weapon generators are re-enabled, and isShootable
    /// reads that state.
    /// </summary>
    public float arrowLoadingTime;

    /// <summary>
    /// Clip names looked up on the Animation component; Start indexes each one directly, so each
    /// must exist there.
    /// </summary>
    private string anim_IdleName = "Idle";
    private string anim_BowName = "Bowing";
    private string anim_PullName = "Pulling";
    private string anim_ShotName = "Shot";
    private string anim_beHitName = "beHit";
    private string anim_WalkToWardName = "WalkToWard";
    private string anim_WalkBackWardName = "WalkBackWard";
    private string anim_WalkStopName = "WalkStop";

    [System.NonSerialized]
    public StickmanStartGenerator startGenerator;
    [System.NonSerialized]
    public Animation anim;
    /// <summary>
    /// Seconds after death before the GameObject is destroyed; a negative value keeps it.
    /// </summary>
    public float destroyDelay;
    [System.NonSerialized]
    public RectTransform rectTransform;
    /// <summary>
    /// Colliders that each newly spawned arrow is set to ignore.
    /// </summary>
    [System.NonSerialized]
    public List<Collider2D> ignoreList = new List<Collider2D>();

    /// <summary>
    /// Cleared once by die; setBow, shot and bowling return early afterwards.
    /// </summary>
    [System.NonSerialized]
    public bool alive = true;

    private StickmanArcherCharacter characterController;
    /// <summary>
    /// Remaining super arrows; a value above zero selects weapon identifier 1, otherwise 0. Each
    /// accepted shot subtracts one after the shot clip's length.
    /// </summary>
    public int superArrow;
    private WeaponGenerator[] weaponGenerators;

    /// <summary>
    /// Set while _shot waits out the shot clip, so a second _shot started in that window spawns
    /// nothing.
    /// </summary>
    private bool weaponLock = false;
    
    /// <summary>
    /// When true, spawned arrows get the ArrowA or ArrowB layer depending on the archer's layer.
    /// </summary>
    public bool controlArrowLayer = true;

    void Start()
    {
        startGenerator = GetComponent<StickmanStartGenerator>();
        rectTransform = GetComponent<RectTransform>();
        // Joints stay off and the body static while alive; die reverses both.
        startGenerator.enableJoints(false);
        anim = GetComponent<Animation>();

        // Bow and pull get speed 0 so they never advance by themselves; setBow scrubs them through
        // normalizedTime. Higher layers take precedence, so hit (3) and walking (4) override bow
        // (2) and pull (1).
        anim[anim_BowName].layer = 2;
        anim[anim_BowName].speed = 0f;

        anim[anim_PullName].layer = 1;
        anim[anim_PullName].speed = 0f;

        anim[anim_beHitName].layer = 3;
        anim[anim_IdleName].weight = 0.1f;

        anim[anim_WalkToWardName].layer = 4;
        anim[anim_WalkBackWardName].layer = 4;
        anim[anim_WalkStopName].layer = 4;
        anim[anim_WalkToWardName].weight = 0.2f;
        anim[anim_WalkBackWardName].weight = 0.2f;
        anim[anim_WalkStopName].weight = 0.2f;

        startGenerator.beStatic(true);

        // Walks up the hierarchy to the owning StickmanArcherCharacter, which is later used to
        // pick arrow layers and to find the shield the arrows ignore.
        characterController = UniGOFunc.getParent(transform, typeof(StickmanArcherCharacter)).GetComponent<StickmanArcherCharacter>();
        
        setWeapon(superArrow > 0 ? 1 : 0);
    }

    /// <summary>
    /// Activates every WeaponIdentifier child with the given identifier, deactivates all the
    /// others, then re-caches the WeaponGenerators under active objects. Inactive children are
    /// searched so a hidden group can be shown again. If nothing matches, the first child's
    /// identifier is used; asking for 1 when children carry only 0 and 2 activates whichever of
    /// those comes first.
    /// </summary>
    private void setWeapon(int identifier)
    {
        WeaponIdentifier[] all = transform.GetComponentsInChildren<WeaponIdentifier>(true);
        if (all.Length == 0)
        {
            return;
        }

        WeaponIdentifier[] choice = all.Where(x => x.identifier == identifier).ToArray();
        if (choice == null || choice.Length == 0)
        {
            choice = all.Where(x => x.identifier == all[0].identifier).ToArray();
        }
        if (choice == null || choice.Length == 0)
        {
            return;
        }

        WeaponIdentifier[] otherChoice = all.Where(x => x.identifier != choice[0].identifier).ToArray();

        foreach (WeaponIdentifier weapon in choice)
        {
            weapon.gameObject.SetActive(true);
        }
        foreach (WeaponIdentifier weapon in otherChoice)
        {
            weapon.gameObject.SetActive(false);
        }

        weaponGenerators = transform.GetComponentsInChildren<WeaponGenerator>();
    }

    private void OnArrowTriggerEnter(GameObject gameObject, Collider2D collider_2d)
    {
        onArrowTriggerEnter.Invoke(gameObject, collider_2d);
    }

    /// <summary>
    /// Registered for every arrow in genNewArrow; after relaying the hit it destroys the arrow's
    /// ColliderCallbackInterface components.
    /// </summary>
    private void OnArrowHit(float damage, ArrowController arrowController, Collision2D coll)
    {
        onArrowHit.Invoke(damage, arrowController, coll);

        foreach (var script in arrowController.GetComponents<ColliderCallbackInterface>())
        {
            Destroy(script);
        }
    }

    public void beHit()
    {
        anim.Play(anim_beHitName);
    }

    /// <summary>
    /// Scrubs bow and pull to the given fractions, clamped to 0..1, and a negative ratio leaves
    /// that clip where it is; setBow(1.4, -1) puts bow at 1 and leaves pull unchanged. When pull is
    /// not playing, it starts both clips and stops idle.
    /// </summary>
    public void setBow (float bowRatio, float pullRatio)
    {
        if (!alive)
        {
            return;
        }
        if (!anim.IsPlaying(anim_PullName))
        {
            anim.Play(anim_PullName);
            anim.Play(anim_BowName);
            anim.Stop(anim_IdleName);
        }
        if (bowRatio >= 0)
        {
            anim[anim_BowName].normalizedTime = Mathf.Max(0, Mathf.Min(1, bowRatio));
        }
        if (pullRatio >= 0)
        {
            anim[anim_PullName].normalizedTime = Mathf.Max(0, Mathf.Min(1, pullRatio));
        }
    }

    public void idle()
    {
        anim.Stop(anim_BowName);
        anim.Stop(anim_PullName);
        anim.Play(anim_IdleName);
    }

    public void shotAnim()
    {
        anim.Stop(anim_BowName);
        anim.Stop(anim_PullName);
        anim.Play(anim_ShotName);
        // Queued, so idle starts once the shot clip ends.
        anim.PlayQueued(anim_IdleName);
    }

    /// <summary>
    /// Sets anim.enabled to !b after delay seconds; die uses it to freeze the pose.
    /// </summary>
    public IEnumerator stopAnimation(bool b, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.enabled = !b;
    }

    public void walkToWard()
    {
        anim.Play(anim_WalkToWardName);
    }

    public void walkBackWard()
    {
        anim.Play(anim_WalkBackWardName);
    }

    public void walkStop()
    {
        anim.Play(anim_WalkStopName);
    }

    /// <summary>
    /// Runs only while alive. It switches the body from a static rig to jointed physics, freezes
    /// idle on its first frame and disables the Animation after 0.02 s so it stops posing the
    /// bones. The optional rigidbody receives force as an impulse.
    /// </summary>
    public void die(Rigidbody2D rigidbody_2d, Vector2 force)
    {
        if (!alive)
        {
            return;
        }

        startGenerator.beStatic(false);
        startGenerator.enableJoints(true);
        startGenerator.resetHingeJoint2D();

        alive = false;

        anim.Play(anim_IdleName);
        anim[anim_IdleName].speed = 0f;
        anim[anim_IdleName].normalizedTime = 0;
        StartCoroutine(stopAnimation(true, 0.02f));

        if (rigidbody_2d != null)
        {
            rigidbody_2d.AddForce(force, ForceMode2D.Impulse);
        }

        float minAngle = 20f;
        float maxAngle = 50f;
        float minBackAngle = 20f;
        float maxBackAngle = 30f;

        float angle = Random.Range(minAngle, maxAngle);
        float backAngle = Random.Range(minBackAngle, maxBackAngle);

        float leftHandAngle = Random.Range(-45f, 60f);
        float leftHandBackAngle = Random.Range(45f*3, 45f*1);
        if (force.x < 90)
        {
            leftHandAngle = 180 - leftHandAngle;
            leftHandBackAngle = 180 - leftHandBackAngle;
        }

        // Reparents the archer to the enclosing Canvas, which takes it out of the character
        // hierarchy.
        transform.SetParent(UniGOFunc.getParent(transform, typeof(Canvas)));

        if (destroyDelay >= 0)
        {
            Destroy(gameObject, destroyDelay);
        }
    }

    private IEnumerator minusSuperArrow(float delay)
    {
        yield return new WaitForSeconds(delay);
        addSuperArrow(-1);
    }

    /// <summary>
    /// Clamps at zero, so -1 with none left changes nothing. Weapons are reselected only when the
    /// count changes, for example going from 1 to 0 switches identifier 1 to 0.
    /// </summary>
    public void addSuperArrow(int amount)
    {
        int newValue = Mathf.Max(superArrow + amount, 0);
        if (newValue != superArrow)
        {
            superArrow = newValue;

            setWeapon(superArrow > 0 ? 1 : 0);
        }
    }

    private int randomSign ()
    {
        return (Random.Range(0, 100) % 2 == 0 ? 1 : -1);
    }

    /// <summary>
    /// When bowRatio is non-negative and a generator is active, it schedules the arrow spawn and
    /// the super-arrow decrement for the shot clip's length and plays the clip. Otherwise it
    /// returns to idle.
    /// </summary>
    public void shot(float bowRatio, float coeff, Vector3 point)
    {
        if (!alive)
        {
            return;
        }

        if (bowRatio >= 0 && isShootable())
        {
            StartCoroutine(_shot(bowRatio, coeff, point, anim[anim_ShotName].length));
            StartCoroutine(minusSuperArrow(anim[anim_ShotName].length));
            shotAnim();
        }
        else
        {
            idle();
        }
    }

    /// <summary>
    /// Raises onBowPulling, then passes pullRatio to setBow as the bow fraction and coeff as the
    /// pull fraction.
    /// </summary>
    public void bowling(float coeff, float pullRatio)
    {
        if (!alive)
        {
            return;
        }

        onBowPulling.Invoke();

        setBow(pullRatio, coeff);
    }

    /// <summary>
    /// Each active generator is hidden and fires an arrow from its prefab at its rect, under the
    /// enclosing Canvas, aimed at angle plus the generator's angleOffset. The speed coefficient
    /// comes from angleToSpeedToDestination toward point, and bowRatio is used when that is NaN.
    /// Each arrow starts its own reload and also reports hits to arrowHit.
    /// </summary>
    private IEnumerator _shot(float bowRatio, float angle, Vector3 point, float delayBeforeShooting)
    {
        if (!weaponLock)
        {
            weaponLock = true;

            // Waits the shot clip's length passed in by shot, so the arrow appears as the clip
            // ends.
            yield return new WaitForSeconds(delayBeforeShooting);
            
            foreach (WeaponGenerator weaponGenerator in weaponGenerators)
            {
                if (weaponGenerator.gameObject.activeSelf)
                {
                    weaponGenerator.gameObject.SetActive(false);

                    float weaponAngleOffset = weaponGenerator.angleOffset;

                    RectTransform arrow = genNewArrow(weaponGenerator.arrowPrefab, UniGOFunc.getParent(transform, typeof(Canvas)), weaponGenerator.rectTransform, angle + weaponAngleOffset);
                    if (controlArrowLayer)
                    {
                        if (characterController.archer.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                        {
                            arrow.gameObject.layer = LayerMask.NameToLayer("ArrowA");
                        }
                        else
                        {
                            arrow.gameObject.layer = LayerMask.NameToLayer("ArrowB");
                        }
                    }

                    ArrowController arrowController = arrow.GetComponent<ArrowController>();

                    float coeff = arrowController.angleToSpeedToDestination(angle, point);

                    arrowController.shot(!float.IsNaN(coeff) ? coeff : bowRatio, 0f);
                    
                    StartCoroutine(reloadArrow(arrowLoadingTime));

                    arrowController.onHit.AddListener(arrowHit);

                    weaponLock = false;
                }
            }
        }
    }

    /// <summary>
    /// Re-enables every cached generator, not only the one that fired.
    /// </summary>
    private IEnumerator reloadArrow(float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach (WeaponGenerator weaponGenerator in weaponGenerators)
        {
            weaponGenerator.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For a mirrored archer (negative x lossy scale), the arrow's x scale is negated against
    /// UniversalFunc.laydau of the parent's x scale and the rotation is turned by 180 degrees.
    /// </summary>
    private RectTransform genNewArrow(RectTransform arrowPrefab, Transform parentTransform, RectTransform startTransform, float worldAngle)
    {
        RectTransform arrow = UniGOFunc.Instantiate(arrowPrefab.transform, parentTransform).GetComponent<RectTransform>();

        arrow.GetComponent<ArrowController>().onHit.AddListener(OnArrowHit);

        if (transform.lossyScale.x < 0)
        {
            arrow.localScale = new Vector3(-UniversalFunc.laydau(arrow.parent.lossyScale.x) * arrow.localScale.x, arrow.localScale.y, arrow.localScale.z);
            arrow.rotation = Quaternion.Euler(0, 0, worldAngle - 180);
        }
        else
        {
            arrow.rotation = Quaternion.Euler(0, 0, worldAngle);
        }

        // Moves the arrow so its rect centre lands on the start rect's centre in world space.
        arrow.position = startTransform.TransformPoint(startTransform.rect.center) - arrow.TransformVector(arrow.rect.center);

        arrow.gameObject.AddComponent<TriggerEnterExitCallback2D>().onTriggerEnter.AddListener(OnArrowTriggerEnter);

        Collider2D arrowCollider = arrow.GetComponent<Collider2D>();

        // remove collisions with something
        foreach (var ignored in ignoreList)
        {
            Physics2D.IgnoreCollision(arrowCollider, ignored);
        }
        // Also ignores the owning character's shield collider, if it has one.
        if (characterController != null && characterController.GetComponentInChildren<ShieldController>() != null)
        {
            Physics2D.IgnoreCollision(arrowCollider, characterController.GetComponentInChildren<ShieldController>().GetComponent<Collider2D>());
        }

        return arrow;
    }

    /// <summary>
    /// Looks for the nearest CharacterDamageReceiver parent of the hit collider. If one exists, it
    /// stops the arrow's destruction and passes it the damage and collision.
    /// </summary>
    public void arrowHit(float damage, ArrowController arrowController, Collision2D coll)
    {
        Transform hitTransform = UniGOFunc.getParent(coll.collider.transform, typeof(CharacterDamageReceiver));
        CharacterDamageReceiver charReceiver = hitTransform.GetComponent<CharacterDamageReceiver>();
        if (charReceiver == null)
        {
            return;
        }
        
        arrowController.stopDestroy();

        charReceiver.beHit(damage, coll);
    }
    
    /// <summary>
    /// True while at least one cached generator is active, that is, not waiting for reload.
    /// </summary>
    public bool isShootable()
    {
        foreach (WeaponGenerator weaponGenerator in weaponGenerators)
        {
            if (weaponGenerator.gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }
}
