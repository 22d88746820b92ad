/*
 * Makes this object hover beside a target, which is the scene's Player when one exists. It shows a
 * companion sprite built one second after Start from the saved selection, loaded from Resources or
 * an asset bundle, and rebuilt on the "CompanionChanged" event. The last started instance is kept
 * in a static field. Fetch uses it to send the companion to another transform, carry that
 * transform back as a child, and then run a callback. While fetching, target and maxDist are
 * swapped out, then restored from the defaults saved in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Companion : MonoBehaviour {

    public bool shouldBob;
    static Companion inst;
    public float speed = 1;
    public float maxDist = 1;
    public float frequency = 0.1f;
    public float magnitude = 0.2f;
    public float HoverHeight = 2;
    public Ranks ranks;
    public float scale = 1;
    Player myPlayer;
    GameObject mySprite;
    public Transform target;
    public GameObject spritePrefab;
    internal Transform defaultTarget;
    float defaultDist;
    public bool LoadFromBundle;
    private void Start()
    {
        inst = this;
        myPlayer = FindObjectOfType<Player>();
        if (myPlayer != null)
        {
            target = myPlayer.transform;
        }

        defaultDist = maxDist;
        defaultTarget = target;
        StartCoroutine(_Start());
        CustomEvent.AddListener("CompanionChanged", CompanionChanged);
    }

    IEnumerator _Start()
    {
        yield return new WaitForSeconds(1);
        CreateCompanion();
    }

    private void OnDestroy()
    {
        CustomEvent.RemoveListener("CompanionChanged", CompanionChanged);
    }

    void CompanionChanged()
    {
        Destroy(mySprite);
        CreateCompanion();
    }

    void CreateCompanion()
    {
        if (GameSaveData.inst.selectedCompanion == string.Empty)
        {
            Debug.Log("No Companion Selected!", this);
            return;
        }

        if (!LoadFromBundle)
        {
            spritePrefab = Resources.Load<GameObject>("companions/" + GameSaveData.inst.selectedCompanion);
        }
        else
        {
            spritePrefab = AssetBundleManager.CompanionBundle.LoadAsset<GameObject>(GameSaveData.inst.selectedCompanion);
        }
        // Only sprites without a UIShake bob on the sine wave in Update.
        shouldBob = spritePrefab.GetComponentInChildren<UIShake>() == null;
        mySprite = Instantiate(spritePrefab);
        mySprite.transform.SetParent(transform);
        mySprite.transform.localPosition = Vector3.zero;
        mySprite.transform.localScale = Vector3.one * scale;
    }

    private void Update()
    {
        if (target != null)
        {
            // Example: with the companion at (3,5), the target at (0,0) and HoverHeight 2, the
            // offset from the hover point is (3,3). That becomes (1,3), is clamped with maxDist 1
            // to about (0.32,0.95), and is then added to the target's own position.
            var pos = transform.position - (target.position + new Vector3(0, HoverHeight));
            pos.x = Mathf.Sign(pos.x);
            pos.y = Mathf.Abs(pos.y);
            pos = Vector3.ClampMagnitude(pos, maxDist);
            pos = target.transform.position + pos;

            var v = pos - transform.position;
            if (v.magnitude > 0.01f)
            {
                // It faces its direction of travel, but only while it is more than 0.01 away from
                // the goal.
                transform.localScale = new Vector3(-Mathf.Sign(v.x), 1, 1);
            }
            // Each frame it covers a share of the remaining gap, scaled by speed and frame time,
            // so it slows down as it closes in.
            transform.Translate(v * 0.5f* Time.deltaTime * speed);
        }
        if (mySprite != null && shouldBob)
        {
            mySprite.transform.localPosition = new Vector3(0, Mathf.Sin(Time.time / frequency) * magnitude, 0);
        }
    }


    public static void Fetch(Transform newTarget, System.Action callback)
    {
        inst.StartCoroutine(inst._Fetch(newTarget, callback));
    }

    IEnumerator _Fetch(Transform newTarget, System.Action callback)
    {
        target = newTarget;
        // A tiny maxDist makes Update steer almost exactly onto the fetched transform.
        maxDist = 0.02f;

        while (target != null && Vector3.Distance(target.position, transform.position) > 0.2f)
        {
            yield return new WaitForEndOfFrame();
        }

        if (target != null)
        {
            target.SetParent( transform );
        }
        // If the fetched object is destroyed on the way, fetched is null, but the return trip and
        // the callback still happen.
        var fetched = target;
        target = defaultTarget;
        maxDist = defaultDist;

        while (Vector3.Distance(target.position, transform.position) > 0.5f)
        {
            yield return new WaitForEndOfFrame();
        }
        if (fetched != null)
        {
            fetched.SetParent( null );
        }
        if (callback != null)
        {
            callback();
        }

    }

}
