using UnityEngine;
public class CharacterIK : MonoBehaviour {
	Transform LookAtTrans=null;
	Vector3 LookAtPosition=Vector3.zero;
	Vector3 lookAtDir=Vector3.zero;
	Vector3 curLookDir=Vector3.zero;
	Vector3 newTarget=Vector3.zero;
	bool lookAtTarget=false;
	float lTimer=0;
	Transform head=null;
	Animator animator=null;
	void Start() {
		animator = GetComponent<Animator>();
	}
	/// <summary>
	/// Targets a transform until Time.time passes lTimer; in OnAnimatorIK a live transform target
	/// outranks a position target.
	/// </summary>
	public void LookAt(float time, Transform trans) {
		lTimer = Time.time+time;
		LookAtTrans = trans;
	}

	/// <summary>
	/// Targets a fixed world point, followed only while no transform target is set.
	/// </summary>
	public void LookAt(float time, Vector3 position) {
		lTimer = Time.time+time;
		LookAtPosition = position;
		newTarget = position;
	}
	void OnAnimatorIK(int layer) {
		if(GetComponent<Animator>()) {
			head = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
		} else {
			return ;
		}
		// Each branch eases curLookDir toward its goal by Time.deltaTime*4, about 0.067 of the way
		// per call at 60 fps; after the timer lapses it eases back to the body's forward.
		if(lTimer>Time.time && LookAtTrans) {
			lookAtDir = (LookAtTrans.position-head.position).normalized;
			curLookDir = Vector3.Slerp(curLookDir, lookAtDir, Time.deltaTime*4);
		} else if(lTimer>Time.time && newTarget != Vector3.zero) {
			lookAtDir = (newTarget-head.position).normalized;
			curLookDir = Vector3.Slerp(curLookDir, lookAtDir, Time.deltaTime*4);
		} else {
			if(lookAtTarget) {
				newTarget=Vector3.zero;
				lookAtTarget=false;
			}

			curLookDir = Vector3.Slerp(curLookDir, transform.forward, Time.deltaTime*4);
		}
		// Past 70 degrees from forward both targets are dropped, so later calls ease the head
		// back.
		if(Vector3.Angle(curLookDir, transform.forward) > 70) {
			LookAtTrans = null;
			newTarget = Vector3.zero;
		}
		animator.SetLookAtPosition(head.position+curLookDir);
		animator.SetLookAtWeight(0.5f);
	}
}
