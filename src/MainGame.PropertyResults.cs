using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class MainGame : MonoBehaviour {

    #region PropertyResults
    /// <summary>
    /// Carries out a property's results in their order, on the item, on the results' targets and
    /// on the user. Wait holds the rest back; _if runs what follows it up to an _else only when its
    /// condition holds, and the _else part only when it does not. At the end the item is marked when
    /// mark is set, and its results are no longer running, so it can be used again.
    /// </summary>
    IEnumerator ResultRoutine(ItemProperty prop, Item item, Transform user, bool mark) {
        // A copy, since results may add or remove properties and results while they run.
        List<PropertyResult> results = new List<PropertyResult>(prop.Results);
        bool inIf = false;
        bool taken = true;
        bool skipping = false;
        foreach (PropertyResult res in results) {
            if (!item) {
                yield break;
            }
            if (res == null) {
                continue;
            }
            if (res.type == Item.ResultType._if) {
                inIf = true;
                taken = ResultCondition(res, item);
                skipping = !taken;
                continue;
            }
            if (res.type == Item.ResultType._else) {
                // An _else without an _if before it changes nothing.
                skipping = inIf && taken;
                continue;
            }
            if (skipping) {
                continue;
            }
            if (res.type == Item.ResultType.Wait) {
                if (res.floatVal > 0) {
                    yield return new WaitForSeconds(res.floatVal);
                } else {
                    yield return null;
                }
                continue;
            }
            RunResult(res, item, user);
        }
        if (item) {
            if (mark) {
                item.Mark();
            }
            item.ResultsRunning = false;
        }
    }

    /// <summary>
    /// An _if asks whether a property of the item of type remType has been done, or with no type
    /// whether the item is in its used state (a switch that is on), and holds when the answer is
    /// boolVal.
    /// </summary>
    bool ResultCondition(PropertyResult res, Item item) {
        bool state = res.remType != Item.PropertyType.None ? item.IsPropertyDone(res.remType) : item.CheckUsed();
        return state == res.boolVal;
    }

    /// <summary>
    /// The result's own targets: target and targetList, leaving out missing ones.
    /// </summary>
    List<Transform> ResultTargets(PropertyResult res) {
        List<Transform> targets = new List<Transform>();
        if (res.target) {
            targets.Add(res.target);
        }
        if (res.targetList != null) {
            foreach (Transform t in res.targetList) {
                if (t && !targets.Contains(t)) {
                    targets.Add(t);
                }
            }
        }
        return targets;
    }

    /// <summary>
    /// The targets, or the fallback when the result names none.
    /// </summary>
    List<Transform> ResultTargets(PropertyResult res, Transform fallback) {
        List<Transform> targets = ResultTargets(res);
        if (targets.Count == 0 && fallback) {
            targets.Add(fallback);
        }
        return targets;
    }

    /// <summary>
    /// The items among the targets, or the item itself when the result names no target.
    /// </summary>
    List<Item> ResultItems(PropertyResult res, Item item) {
        List<Item> items = new List<Item>();
        foreach (Transform t in ResultTargets(res, item.transform)) {
            Item it = t.GetComponent<Item>();
            if (it) {
                items.Add(it);
            }
        }
        return items;
    }

    void RunResult(PropertyResult res, Item item, Transform user) {
        Transform self = item.transform;
        // Messages carry whoever set the action off, or the item when nobody did.
        object sender = user ? user : self;

        switch (res.type) {
            case Item.ResultType.None:
                break;

            case Item.ResultType.RunAnimation:
                foreach (Transform t in ResultTargets(res, self)) {
                    string clipName = res.anim ? res.anim.name : res.function;
                    Item it = t.GetComponent<Item>();
                    if (it) {
                        it.PlayAnimation(clipName);
                    } else if (t.GetComponent<Animator>()) {
                        t.GetComponent<Animator>().Play(clipName);
                    } else if (t.animation) {
                        if (res.anim && !t.animation.GetClip(clipName)) {
                            t.animation.AddClip(res.anim, clipName);
                        }
                        if (string.IsNullOrEmpty(clipName)) {
                            t.animation.Play();
                        } else {
                            t.animation.Play(clipName);
                        }
                    }
                }
                break;

            case Item.ResultType.RemoteFunction:
                // With no target named, the function goes to the user, e.g. to whoever ate it.
                if (!string.IsNullOrEmpty(res.function)) {
                    foreach (Transform t in ResultTargets(res, user)) {
                        t.SendMessage(res.function, sender, SendMessageOptions.DontRequireReceiver);
                    }
                }
                break;

            case Item.ResultType.LocalFunction:
                if (!string.IsNullOrEmpty(res.function)) {
                    item.gameObject.SendMessage(res.function, sender, SendMessageOptions.DontRequireReceiver);
                }
                break;

            case Item.ResultType.LocalPhysics:
                ApplyPhysics(item.rigidbody, res.physics);
                break;

            case Item.ResultType.RemotePhycis:
                foreach (Transform t in ResultTargets(res)) {
                    ApplyPhysics(t.rigidbody, res.physics);
                }
                break;

            case Item.ResultType.ChangeProperties:
                foreach (Item it in ResultItems(res, item)) {
                    if (!string.IsNullOrEmpty(res.objName)) {
                        it.itemName = res.objName;
                    }
                    if (!string.IsNullOrEmpty(res.objDesc)) {
                        it.description = res.objDesc;
                    }
                    it.type = res.objType;
                    if (res.texture01) {
                        it.icon = res.texture01;
                    }
                    if (res.texture02) {
                        it.specialIcon = res.texture02;
                    }
                }
                break;

            case Item.ResultType.DestroyObject:
                // Items are only switched off, so saving still finds them.
                foreach (Transform t in ResultTargets(res, self)) {
                    Item it = t.GetComponent<Item>();
                    if (it) {
                        it.DestroyItem();
                    } else {
                        Destroy(t.gameObject);
                    }
                }
                break;

            case Item.ResultType.EnableObject:
                foreach (Transform t in ResultTargets(res)) {
                    t.gameObject.SetActive(true);
                }
                break;

            case Item.ResultType.DisableObject:
                if (ResultTargets(res).Count == 0) {
                    // The item itself goes at the end of the frame, after its own updates.
                    item.LateDisable();
                }
                foreach (Transform t in ResultTargets(res)) {
                    t.gameObject.SetActive(false);
                }
                break;

            case Item.ResultType.PlaySound:
                if (res.clip) {
                    Item at = res.target && res.target.GetComponent<Item>() ? res.target.GetComponent<Item>() : item;
                    float vol = SelectedProfile.options.a_sfxvolume;
                    if (res.floatVal > 0) {
                        at.PlayAudio(res.clip, vol, res.floatVal);
                    } else {
                        at.PlayAudio(res.clip, vol);
                    }
                }
                break;

            case Item.ResultType.DestroyProperty:
                foreach (Item it in ResultItems(res, item)) {
                    foreach (ItemProperty p in it.Properties) {
                        if (p.type == res.remType) {
                            it.StartCoroutine("RemoveProp", p);
                        }
                    }
                }
                break;

            case Item.ResultType.MarkObject:
                foreach (Item it in ResultItems(res, item)) {
                    it.Mark();
                }
                break;

            case Item.ResultType.ReleaseLiquid:
                foreach (Transform t in ResultTargets(res, self)) {
                    foreach (ParticleRemember pr in t.GetComponentsInChildren<ParticleRemember>(true)) {
                        pr.gameObject.SetActive(true);
                        pr.Break();
                    }
                }
                break;

            case Item.ResultType.EnableScript:
                if (res.script) {
                    res.script.enabled = res.boolVal;
                }
                if (res.scriptList != null) {
                    foreach (MonoBehaviour s in res.scriptList) {
                        if (s) {
                            s.enabled = res.boolVal;
                        }
                    }
                }
                break;

            case Item.ResultType.Reset:
                foreach (Item it in ResultItems(res, item)) {
                    it.ResetObj();
                    it.SendMessage("ResetBurn", SendMessageOptions.DontRequireReceiver);
                    if (it.animation && it.animation.clip) {
                        it.SendMessage("RewindAnim", SendMessageOptions.DontRequireReceiver);
                    }
                }
                break;

            case Item.ResultType.AddProperty:
                // A copy, so items given the same property do not share it.
                foreach (Item it in ResultItems(res, item)) {
                    it.AddProperty(new ItemProperty(res.prop));
                }
                break;

            case Item.ResultType.DisableCarryObject:
                if (Player.Get && Player.Get.SelectedItem) {
                    Transform carried = Player.Get.SelectedItem;
                    Player.Get.SelectedItem = null;
                    carried.gameObject.SetActive(false);
                }
                break;

            case Item.ResultType.AttachObject:
                // What the player holds is put onto the target, or onto the item; an item used by
                // no one with it in hand attaches itself to the target.
                Transform onto = res.target ? res.target : self;
                if (Player.Get && Player.Get.SelectedItem && Player.Get.SelectedItem != self
                    && (user == Player.Get.transform || (Player.Get.mindControlled && user == Player.Get.mindControlled.transform))
                    && Player.Get.SelectedItem.GetComponent<Item>()) {
                    Player.Get.SelectedItem.GetComponent<Item>().Attach(onto, res.boolVal);
                } else if (res.target) {
                    item.Attach(res.target, res.boolVal);
                }
                break;

            case Item.ResultType.ExplodeObject:
                foreach (Transform t in ResultTargets(res, self)) {
                    Item it = t.GetComponent<Item>();
                    if (it) {
                        it.Explode();
                    } else {
                        ExplodeObject(t.gameObject);
                    }
                }
                break;

            case Item.ResultType.CompleteMission:
                if (MissionLog.Get) {
                    // Numbers are 1-based; without them the item's own mission link is used.
                    int mission = res.intVal01 > 0 ? res.intVal01 : (item.missionComplete != null ? item.missionComplete.MainMission : 0);
                    int sub = res.intVal01 > 0 ? res.intVal02 : (item.missionComplete != null ? item.missionComplete.SubMission : 0);
                    MissionLog.Get.MissionDone(mission, sub > 0 ? sub : -1);
                }
                break;

            case Item.ResultType.Slowmotion:
                if (Player.Get) {
                    Player.Get.SlowMotion();
                }
                break;

            case Item.ResultType.ChangeLoop:
                if (res.WPLoop) {
                    foreach (Transform t in ResultTargets(res, user)) {
                        t.SendMessage("ChangeLoop", res.WPLoop, SendMessageOptions.DontRequireReceiver);
                    }
                }
                break;

            case Item.ResultType.Electrify:
                foreach (Transform t in ResultTargets(res, self)) {
                    t.SendMessage("Electrified", self, SendMessageOptions.DontRequireReceiver);
                }
                break;

            case Item.ResultType.AddScript:
                Type scriptType = res.script ? res.script.GetType() : FindScriptType(res.function);
                if (scriptType != null) {
                    foreach (Transform t in ResultTargets(res, self)) {
                        if (!t.GetComponent(scriptType)) {
                            t.gameObject.AddComponent(scriptType);
                        }
                    }
                }
                break;

            case Item.ResultType.KillPerson:
                // Kills the targets, or the user: an enemy by the named death, or by falling limp;
                // the player as by a lethal hit.
                foreach (Transform t in ResultTargets(res, user)) {
                    EnemyScript es = t.root.GetComponent<EnemyScript>();
                    if (es) {
                        if (!string.IsNullOrEmpty(res.function)) {
                            es.SendMessage(res.function, self, SendMessageOptions.DontRequireReceiver);
                        } else {
                            es.DieRagdoll();
                        }
                    } else if (Player.Get && t.root == Player.Get.transform) {
                        Player.Get.LethalItemHit(self);
                    }
                }
                break;

            case Item.ResultType.Refill:
                foreach (Transform t in ResultTargets(res, self)) {
                    t.BroadcastMessage("Refill", SendMessageOptions.DontRequireReceiver);
                }
                break;

            case Item.ResultType.Instantiate:
                if (res.target) {
                    Transform at = res.sTarget ? res.sTarget : self;
                    Transform clone = Instantiate(res.target, at.position, at.rotation) as Transform;
                    if (clone) {
                        // Named as the original, so a save can load it again by name.
                        clone.name = clone.name.Replace("(Clone)", string.Empty);
                        Item ci = clone.GetComponent<Item>();
                        if (ci) {
                            ci.AllocateID(true);
                        }
                    }
                }
                break;

            case Item.ResultType.SplashScreen:
                if (MissionLog.Get) {
                    MissionLog.Get.FlashScreen(res.texture01, res.texture02, res.floatVal, res.intVal01, res.clip, res.objName);
                }
                break;

            case Item.ResultType.DestroyScript:
                if (res.script) {
                    Destroy(res.script);
                }
                if (res.scriptList != null) {
                    foreach (MonoBehaviour s in res.scriptList) {
                        if (s) {
                            Destroy(s);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(res.function)) {
                    foreach (Transform t in ResultTargets(res, self)) {
                        Component c = t.GetComponent(res.function);
                        if (c) {
                            Destroy(c);
                        }
                    }
                }
                break;

            case Item.ResultType.Achievement:
                string achievement = !string.IsNullOrEmpty(res.function) ? res.function : res.objName;
                if (Achievements.Get && !string.IsNullOrEmpty(achievement)) {
                    Achievements.Get.SetAchievement(achievement);
                }
                break;
        }
    }

    /// <summary>
    /// Puts a result's physics settings on a body. A negative mass keeps the mass; the constraints
    /// are set as given, or with reverseConstraits those axes are set free again. A body that is
    /// not kinematic is woken and given the velocity.
    /// </summary>
    void ApplyPhysics(Rigidbody body, PropertyResult.PhysicsSettings physics) {
        if (!body || physics == null) {
            return;
        }
        body.isKinematic = physics.kinematic;
        if (physics.mass >= 0) {
            body.mass = physics.mass;
        }
        if (physics.reverseConstraits) {
            body.constraints &= ~physics.constraits;
        } else {
            body.constraints = physics.constraits;
        }
        body.interpolation = physics.interpolate;
        if (!physics.kinematic) {
            body.WakeUp();
            body.velocity = physics.velocity.ToVector3();
        }
    }

    /// <summary>
    /// A component type by name: the game's own scripts first, then the engine's.
    /// </summary>
    Type FindScriptType(string name) {
        if (string.IsNullOrEmpty(name)) {
            return null;
        }
        Type type = Type.GetType(name);
        if (type == null) {
            type = typeof(Component).Assembly.GetType("UnityEngine." + name);
        }
        if (type != null && !typeof(Component).IsAssignableFrom(type)) {
            return null;
        }
        return type;
    }
    #endregion
}
