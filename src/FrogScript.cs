/*
 * Runs an enemy frog as a state machine over BadMoods. Each Update runs the current state's
 * routine, which sets the wanted heading (pTargetAspect), the head yaw (pTarLook) and sometimes
 * the next state; Update then eases body and head toward these, builds momentum and moves the
 * CharacterController. Navigation uses WayPoint nodes: SetDestination shifts the old destination
 * into pLocation, and ApproachPoint reports arrival or a timeout. HearAndSee sets pSighted, and
 * ChangeState sets a per-state pAlert budget and plays voice clips; the states count pAlert down
 * to decide when to escalate or give up. The head's material colour shows the current state.
 */
using UnityEngine;

public class FrogScript : MonoBehaviour {
	
	/// <summary>
	/// previous is not a real state: ChangeState turns it into whatever state came before.
	/// </summary>
	public enum BadMoods {
		idle, patrol, search, goback, look, chase, attack, punch, stuck, previous
	};

	[HideInInspector]
	public Vector3 pPos;
	[HideInInspector]
	public Vector3 pRot;
	
	/// <summary>
	/// Current facing, eased toward pTargetAspect each frame; both are kept horizontal.
	/// </summary>
	Vector3 pAspect;
	Vector3 pTargetAspect;
	/// <summary>
	/// Velocity carried across frames and eased toward heading times speed.
	/// </summary>
	Vector3 pMom;
	Vector3 pLastPos;
	public float pWalkSpeed;
	public float pRunSpeed;
	/// <summary>
	/// Ten times the distance moved last frame; ApproachPoint uses it as the arrival radius.
	/// </summary>
	public float pTravelled;
	
	public float pSeeDist;
	public float pHearDist;
	public float pFoundDist;
	public AudioClip pSaw;
	public AudioClip pHeard;
	public AudioClip pFound;
	public AudioClip pCaught;
	public AudioClip pGiveUp;
	public AudioClip pWasSure;
	public AudioClip pImTelling;
	public AudioClip pIWillFind;
	public WayPoint[] pPatrolPath;
	
	float pTarLook;
	float pLook;
	float pFrame;
	float pTimer;
	/// <summary>
	/// Patience counter: ChangeState sets it per state, and state routines decrement it until they
	/// switch.
	/// </summary>
	float pAlert;
	/// <summary>
	/// Seconds since the last state or destination change; past 20, ApproachPoint forces the stuck
	/// state.
	/// </summary>
	float pWayTimer;
	int pPatrolStep = -1;
	/// <summary>
	/// 0 stands, 1 walks at pWalkSpeed but only while not turning, 2 runs at pRunSpeed even while
	/// turning.
	/// </summary>
	int pWalking = 1;
	
	WayPoint pLocation = null;
	WayPoint pDestination = null;
	WayPoint pLastSeen = null;
	
	[HideInInspector]
	public BadMoods pState;
	[HideInInspector]
	public BadMoods pLastState;
	
	Vector3 pAttackVector;
	
	CharacterController pController;
	/// <summary>
	/// 0 nothing detected, 1 player seen, 2 player sensed but not seen.
	/// </summary>
	int pSighted;
	Transform pHead;
	Material pMat;
	bool pTurning;
	AudioSource pAudio;

	void Start () {
		pAttackVector = Vector3.zero;
		pAudio = (AudioSource)GetComponent("AudioSource");
		pSighted = 0;
		pState = BadMoods.patrol;
		pPatrolStep = 0;
		pHead = transform.FindChild("GreenFrog_Root/GreenFrog");
		pTimer = Random.Range(0, 1.0f);
		pController = (CharacterController)GetComponent("CharacterController");
		WayPoint.ResetWayPoints();
		pPos = transform.position;
		// pDestination must be non-null here, because the next line reads its position.
		pLocation = pLastSeen = pDestination = WayPoint.GetClosest (pPos, null);
		pAspect = pTargetAspect = pDestination.pPos - pPos;
		pAspect.y = pTargetAspect.y = 0;
		pMat = pHead.gameObject.renderer.material;
	}

	void OnGUI() {
	}
	
	void Update () {
		pFrame = Time.deltaTime;
		if (pDestination == null) {
			Debug.Log("null :( "+pState +"--"+ pLastState + "my 1st Node is " + pPatrolPath[0]);
		}
		pTimer -= pFrame;
		pWayTimer += pFrame;
		// Measured before pPos is updated, so it reflects last frame's movement.
		pTravelled = (pPos - transform.position).magnitude * 10;
		pPos = transform.position;
		pWalking = 1;
		
		switch (pState) {
			case BadMoods.look :
				pMat.SetColor("_Color", new Color(1, 0, 1, 1));
				LookAbout();
				pWalking = 0;
				break;
			
			case BadMoods.search :
				pMat.SetColor("_Color", new Color(.5f, .5f, .5f, 1));
				RandomSearch();
				break;
			
			case BadMoods.idle :
				pMat.SetColor("_Color", new Color(0, 0, 0, 1));
				pWalking = 0;
				break;
			
			case BadMoods.patrol :
				pMat.SetColor("_Color", new Color(1, 1, 1, 1));
				PatrolMyPath();
				break;
			
			case BadMoods.stuck :
				pMat.SetColor("_Color", new Color(0, 1, 1, 1));
				TotallyRandom();
				break;
				
			case BadMoods.goback :
				pMat.SetColor("_Color", new Color(0, 0.5f, 0, 1));
				BackToPatrol();
				break;
			
			case BadMoods.chase :
				pMat.SetColor("_Color", new Color(1, 0.5f, 0, 1));
				ChaseWithWayPoints();
				pWalking = 2;
				break;
			
			case BadMoods.attack :
				pWalking = 2;
				pMat.SetColor("_Color", new Color(1, 0, 0, 1));
				CloseAttack();
				break;
				
			case BadMoods.punch :
				pMat.SetColor("_Color", new Color(1, 0, 0, 1));
				Punch();
				break;
		}
		
		// Head yaw closes (1 - frame time) of its gap each frame, about 98% at 60 fps.
		pLook += (pTarLook - pLook) * (1 - pFrame);
		pHead.localRotation = Quaternion.Euler(new Vector3(0, pLook,0));
		
		// Six times frame time, capped at 1 (0.1 at 60 fps); it sets both the turn rate and the
		// momentum blend.
		float delta = pFrame * 6;
		if (delta > 1) {
			delta = 1;
		}
		pTargetAspect.Normalize();
		Vector3 delta2 = pTargetAspect - pAspect;
		// Heading is judged to be turning while the wanted and current facings differ by more than
		// 0.3.
		pTurning = delta2.magnitude > 0.3f;
		pAspect = Vector3.Slerp(pAspect, pTargetAspect, delta);
		transform.LookAt(pPos + new Vector3(pAspect.x, 0, pAspect.z), Vector3.up);
		
		float nSpeed = 0;
		if (pWalking == 1) {
			if (!pTurning) {
				nSpeed = pWalkSpeed;
			}
		} else if (pWalking == 2) {
			nSpeed = pRunSpeed;
		}
		pMom += (pTargetAspect * nSpeed - pMom) * delta;
		pController.Move(pMom * pFrame);
		
		// A side collision adds a random sideways push so the frog can slide around the obstacle.
		if ((pController.collisionFlags & CollisionFlags.Sides) != 0) {
			TryAgain();
		}
	}
	
	/// <summary>
	/// Direction is the horizontal offset raised by its own length, so 45 degrees upward; its scale
	/// comes from the horizontal distance plus the height difference.
	/// </summary>
	Vector3 GetJumpVelocity(Vector3 nTarget) {
		Vector3 nDelta = nTarget - pPos;
		float nO = nDelta.y;
		nDelta = new Vector3(nDelta.x, 0, nDelta.z);
		float nA = nDelta.magnitude;
		nDelta = new Vector3(nDelta.x, nA, nDelta.z);
		nA += nO;
			
		float nTime = Mathf.Sqrt(nA * -10);
		return nTime * nDelta.normalized;
	}
	
	/// <summary>
	/// Steers straight at the player only while both share a waypoint node; otherwise it heads back
	/// to pLocation and resumes waypoint chasing.
	/// </summary>
	void ChaseWithoutPoints() {
		pWayTimer = 0;
		pLastSeen = GoodyScript.gNearestWay;
		pTarLook = 0;
		if (GoodyScript.gNearestWay == pLocation) {
			pTargetAspect = GoodyScript.gTrans.position - pPos;
			pTargetAspect.y = 0;
		} else {
			SetDestination(pLocation);
			ChangeState(BadMoods.chase);
		}
	}
	
	/// <summary>
	/// Faces the player and rechecks senses once a second: seen leads to chase, sensed only leads
	/// to search. Entering look sets pAlert to 4, so five empty checks in a row, about five
	/// seconds, send it back toward its patrol.
	/// </summary>
	void LookAbout() {
		pWayTimer = 0;
		pTarLook = 0;
		pTargetAspect = GoodyScript.gTrans.position - pPos;
		pTargetAspect.y = 0;
		if (pTimer <= 0) {
			pTimer = 1;
			HearAndSee();
			if (pSighted > 0) {
				if (pSighted == 1) {
					ChangeState(BadMoods.chase);
				} else {
					ChangeState (BadMoods.search);
				}
			} else {
				if (pAlert <= 0) {
					ChangeState (BadMoods.goback);
				} 
				pAlert --;
			}
		}
	}

	/// <summary>
	/// Holds only while the frog is on the player's last-seen node; it aims at the player plus an
	/// offset. Each second Random.Range(0, 3) gives 0, 1 or 2, so punching follows two times in
	/// three; otherwise a new random offset of length pFoundDist / 4 is picked.
	/// </summary>
	void CloseAttack() {
		if (pLocation == pLastSeen) {
			pTarLook = 0;
			pLastSeen = GoodyScript.gNearestWay;
			pTargetAspect = GoodyScript.gTrans.position + pAttackVector - pPos;
			if (pTimer <= 0) {
				pTimer = 1;
				if (Random.Range(0, 3) >= 1) {
					ChangeState(BadMoods.punch);
				} else {
					pAttackVector = new Vector3(Random.Range(-9, 10), 0, Random.Range(-9, 10));
					pAttackVector.Normalize();
					pAttackVector *= pFoundDist/4;
				}
			}
		} else {
			SetDestination(pLocation);
			ChangeState(BadMoods.chase);
		}
	}

	/// <summary>
	/// Entering punch sets pAlert to 1 and the timer to 0.5, so the first tick hurts for 20 and the
	/// next, half a second later, returns to the state before punch.
	/// </summary>
	void Punch() {
		pTargetAspect = GoodyScript.gTrans.position - pPos; //orient towards
		pWalking = 0;
		if (pTimer <= 0) {
			pTimer = 0.5f;
			if (pAlert > 0) {
				pAlert --;
				GoodyScript.Hurt(20);
			} else {
				ChangeState(BadMoods.previous);
			}
		}
	}

	/// <summary>
	/// Reached when ApproachPoint sets the state directly, so pAlert keeps its earlier value. The
	/// frog wanders in a random direction every 2 seconds until pAlert runs out, then snaps to the
	/// closest waypoint and goes back; if none is found, it retries without the patrol hint and
	/// allows three more rounds.
	/// </summary>
	void TotallyRandom() {
		if (pTimer <= 0) {
			pTimer = 2;
			pTargetAspect = new Vector3(Random.Range(-5.0f, 5.0f), 0, Random.Range(-5.0f, 5.0f));
			if (pAlert <= 0) {
				pLocation = pDestination = WayPoint.GetClosest (pPos, pPatrolPath[0]);
				if (pLocation != null) {
					ChangeState(BadMoods.goback);
				} else { //something seriously wrong?
					pLocation = pDestination = WayPoint.GetClosest(pPos, null);
					pAlert = 3;
				}
			} else {
				pAlert --;
			}
		}
	}

	/// <summary>
	/// On each arrival: with pAlert used up it switches to look; with even pAlert it moves to a
	/// random neighbour; with odd pAlert it flips a coin between a random neighbour and stepping
	/// back to pLocation. pAlert, 10 on entry, only falls while nothing is sighted.
	/// </summary>
	void RandomSearch() {
		if (ApproachPoint()) {
			if (pAlert <= 0) {
				ChangeState (BadMoods.look);
			} else {
				if (pAlert % 2 == 0) {
					SetDestination(WayPoint.ReturnRandomMove(pDestination));
				} else if (Random.Range(0, 2) == 1) {
					SetDestination(WayPoint.ReturnRandomMove(pDestination));
				} else {
					SetDestination(pLocation);
				}
				if (pSighted == 0) {
					pAlert --;
				}
			}
		} else if (pTimer <= 0) {
			pTimer = 1;
			pTarLook = Random.Range(-45f, 45f);
			HearAndSee();
			if (pSighted > 0) {
				pLastSeen = GoodyScript.gNearestWay;
				ChangeState(BadMoods.chase);
			}
		}
	}

	/// <summary>
	/// On arrival it updates the player's node; at that node it attacks if the player is seen,
	/// otherwise it looks. Elsewhere it steps toward the player's node, and after pAlert (5 on
	/// entry) further hops it falls back to search while still taking that step.
	/// </summary>
	void ChaseWithWayPoints() {
		if (ApproachPoint()) {
			pLastSeen = GoodyScript.gNearestWay;
			if (pLocation == pLastSeen) {
				if (pSighted == 1) {
					ChangeState(BadMoods.attack);
				} else {
					ChangeState(BadMoods.look);
				}
			} else {
				if (pAlert <= 0) {
					ChangeState(BadMoods.search);
				} else {
					pAlert --;
				}
				SetDestination(WayPoint.ReturnBestMove(pDestination, pLastSeen));
			}
		} else if (pTimer <= 0) {
			pTimer = 1;
			pTarLook = Random.Range(-10f, 10f);
			HearAndSee();
			if (pSighted == 1) {
				// The condition is the remaining distance to the waypoint exceeding the distance
				// to the player while the player's nearest node is the frog's location.
				Vector3 delta = GoodyScript.gTrans.position - pPos;
				//if i can never get closer?
				if (pTargetAspect.magnitude > delta.magnitude && pLocation == GoodyScript.gNearestWay) {
					ChangeState(BadMoods.patrol);
				}
			}
		}
	}

	/// <summary>
	/// Steps node by node toward the current patrol point and resumes patrol once that point
	/// becomes the destination; any detection on the way switches to look.
	/// </summary>
	void BackToPatrol() {
		if (ApproachPoint()) {
			SetDestination(WayPoint.ReturnBestMove(pDestination, pPatrolPath[pPatrolStep]));
			if (pDestination == pPatrolPath[pPatrolStep]) {
				pLastSeen = pDestination;
				ChangeState(BadMoods.patrol);
			}
		} else if (pTimer <= 0) {
			pTimer = 1;
			pTarLook = Random.Range(-60f, 60f);
			HearAndSee();
			if (pSighted > 0) {
				ChangeState(BadMoods.look);
			}
		}
	}

	/// <summary>
	/// pPatrolStep indexes the next patrol point and wraps around: with three points it goes 0, 1,
	/// 2, 0.
	/// </summary>
	void PatrolMyPath() {
		if (ApproachPoint()) {
			if (pPatrolPath.Length > 0) {
				SetDestination(pPatrolPath[pPatrolStep]);
				pPatrolStep ++;
				if (pPatrolStep >= pPatrolPath.Length) {
					pPatrolStep = 0;
				}
			}
		} else if (pTimer <= 0) {
			pTimer = 1;
			pTarLook = Random.Range(-60f, 60f);
			HearAndSee();
			if (pSighted > 0) {
				ChangeState(BadMoods.look);
			}
		}
	}

	/// <summary>
	/// Both timers reset on every call, even when the state is unchanged; per-state setup and voice
	/// lines only run on a real change. The punch case overrides the 1-second timer with 0.5.
	/// </summary>
	void ChangeState(BadMoods nState = BadMoods.previous) {
		pTimer = 1;
		if (pState != nState) {
			switch (nState) {
				case BadMoods.look:
					if (pState == BadMoods.patrol || pState == BadMoods.goback) {
						if (pSighted == 1) {
							pAudio.clip = pSaw;
						} else {
							pAudio.clip = pHeard;
						}
						pAudio.Play();
					}
					pAlert = 4;
					pSighted = 0;
					break;
				case BadMoods.search:
					if (pState != BadMoods.look) {
						pAudio.clip = pIWillFind;
						pAudio.Play();
					} else {
						pAudio.clip = pWasSure;
						pAudio.Play();
					}
					pAlert = 10;
					break;
				case BadMoods.idle:
					pAlert = 0;
					break;
				case BadMoods.patrol:
					//lost him
					pAlert = 0;
					break;
				case BadMoods.punch:
					pTimer = 0.5f;
					pAlert = 1;
					break;
				case BadMoods.goback:
					//lost all interest
					pAudio.clip = pGiveUp;
					pAudio.Play();
					pAlert = 0;
					break;
				case BadMoods.chase:
					if (pState != BadMoods.attack) {
						pAudio.clip = pFound;
						pAudio.Play();
					}
					//found you!
					pAlert = 5;
					break;
				case BadMoods.attack:
					//closed attack
					pAlert = 1;
					pAudio.clip = pCaught;
					pAudio.Play();
					break;
				// Here nState becomes pLastState, so the two lines after the switch swap current
				// and previous: leaving punch returns to attack and records attack as the last
				// state.
				case BadMoods.previous:
					//fall back to what was before
					pState = pLastState;
					nState = pLastState;
					break;
			}
		} 
		pWayTimer = 0;
		pLastState = pState;
		pState = nState;
	}

	/// <summary>
	/// The old destination becomes the current location, so the frog counts as having reached it.
	/// </summary>
	void SetDestination(WayPoint nDest) {
		pWayTimer = 0;
		pLocation = pDestination;
		pDestination = nDest;
	}

	//true if close or overshot
	bool ApproachPoint() {
		// A missing destination counts as arrived so the caller picks a new one.
		if (pDestination == null) {
			Debug.Log(pState);
			WayPoint.GetClosest(pPos, pPatrolPath[0]);
			return true;
		}
			
		pTargetAspect = pDestination.pPos - pPos; //orient towards
		pTargetAspect.y = 0;
		// E.g. a move of 0.05 last frame gives a radius of 0.5, so a faster frog counts as arrived
		// from farther away.
		if (pTargetAspect.magnitude < pTravelled) {
			pWayTimer = 0;
			return true;
		}
		if (pWayTimer > 20) {
			pWayTimer = 0;
			// Sets the state directly rather than through ChangeState, so pLastState and pAlert
			// keep their earlier values.
			pState = BadMoods.stuck;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Distance bands are tested in order pFoundDist, pHearDist, pSeeDist. In the first band the
	/// player is always detected (1 if visible, else 2); in the hearing band being unseen still
	/// gives 2; in the sight band only seeing counts; beyond all three pSighted is 0.
	/// </summary>
	void HearAndSee() {
		// With no player transform, pSighted keeps its last value.
		if (GoodyScript.gTrans != null) {
			Vector3 nDelta = GoodyScript.gTrans.position - pPos;
			float nMag = nDelta.magnitude;
			bool nHeard = nMag < pHearDist;
			if (nMag < pFoundDist) {
				if (ICanSee(nDelta)) {
					pSighted = 1;
				} else {
					pSighted = 2;
				}
			} else if (nMag < pHearDist) {
				pSighted = 0;
				if (ICanSee(nDelta)) {
					pSighted = 1;
				} else if (nHeard) {
					pSighted = 2;
				}
			} else if (nMag < pSeeDist) {
				pSighted = 0;
				if (ICanSee(nDelta)) {
					pSighted = 1;
				}
			} else {
				pSighted = 0;
			}
			if (pSighted > 0) {
				pLastSeen = GoodyScript.gNearestWay;
			}
		}
	}
	
	/// <summary>
	/// Compares the horizontal difference between facing and the unit direction to the player; the
	/// view cone is skipped while already sighted. A raycast from the head then succeeds if it hits
	/// nothing before the player or hits the player's collider first.
	/// </summary>
	bool ICanSee(Vector3 nDelta) {
		Vector3 nForw = nDelta;
		nForw.Normalize();
		Vector3 aspect = transform.forward - nForw;
		aspect.y = 0;
		if (aspect.magnitude < 0.5f || pSighted > 0) {
			RaycastHit nHit;
			Physics.Raycast(pHead.position, nForw, out nHit, nDelta.magnitude);
			if (nHit.collider != null) {
				if (nHit.collider == GoodyScript.gThis.collider) {
					return true;
				}
			} else { //nothing in the way
				return true;
			}
		}
		return false;
	}
	
	bool TryAgain() {
		// Random sideways push of up to pWalkSpeed either way.
		pMom += Random.Range(-pWalkSpeed, pWalkSpeed) * transform.right;
		return true;
	}

	/// <summary>
	/// Draws the patrol loop from the frog's position through each point and back to the first,
	/// plus the three detection radii.
	/// </summary>
	void OnDrawGizmosSelected() {
		pPos = transform.position;
		Vector3 last = pPos;
		for (int i = 0; i<pPatrolPath.Length; i++) {
			if (pPatrolPath[i] != null) {
				Gizmos.DrawLine(last, pPatrolPath[i].pPos);
				last = pPatrolPath[i].pPos;
			}
		}
		Gizmos.DrawLine(last, pPatrolPath[0].pPos);
		
		Gizmos.DrawWireSphere(pPos, pSeeDist);
		Gizmos.DrawWireSphere(pPos, pHearDist);
		Gizmos.DrawWireSphere(pPos, pFoundDist);
	}
}
