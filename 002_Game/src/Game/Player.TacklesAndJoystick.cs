/*
 * Runs a player's contact actions as coroutine procedures: sliding tackles, headers, standing
 * steals, falling after being tackled, waiting for a pass, and the joystick-driven movement loop.
 * Each procedure registers message handlers and an exit callback before yielding initialised. It
 * then runs a per-tick loop that yields null and ends by break or when Loop() returns false.
 * Procedures nest by yielding others: _Volley_ picks _Header_ or _Slide_, and _JoystickControl_
 * can start _Steal_, _Volley_ or _InPossession_. They share busy, joyLock, pos, vel and facing,
 * and update possession and last-touch records on Master._ and Referee._.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
	public partial class Player : Entity
	{
		/// <summary>
		/// Sliding tackle. With ai false the slide is aimed from the stick as well as the ball
		/// intercept, and ending joystick control during the slide sends the player back to base
		/// state once it finishes.
		/// </summary>
		public IEnumerable _Slide_(bool ai = false)
		{
			// The earlier busy value is kept so the exit callback restores it instead of forcing
			// false, as the other procedures here do.
			bool busySave = busy;
			busy = true;
			bool endJoytsickControl = false;
			bool interruptable = false;
			OnExit(()=>
				{
					playerPlatform.AnimNormal();
					busy = busySave;
					return true;
				});
			// Only human slides react to joystick hand-over; the flag is read after the slide to
			// return to base state.
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					if(ai == false)
					{
						captain.ClearJoyPlayer();
						endJoytsickControl = true;
					}
					return true;
				});
			On(typeof(Messages.BeginJoytsickControl),(m)=>
				{
					if(ai == false)
					{
						captain.ClearJoyPlayer(true);
						captain.SetJoyPlayer(this);
					}
					return true;
				});
			
			// Being slide-tackled while sliding only makes this slide interruptable; this handler
			// returns false, unlike the other handlers here.
			On(typeof(Messages.SlideTackled),(m)=>
				{
					interruptable = true;
					return false;
				});
			
			OnInterruptableQuery(()=>interruptable);
			
			yield return initialised;
			
			AudioManager._.Slide();
			
			float start = gameTime;
			
			if(ai)
			{
				// SolveIntercept fills the array, and s[0] is used as the intercept time at speed
				// pace*2. Here ZeroY is applied to the whole offset, so height is dropped before
				// normalizing; the human branch zeroes only the ball's future position.
				float[] s = new float[3];
				Ball._.SolveIntercept(s,pos,pace*2);
				vel = pace*(Ball._.FuturePosition(s[0])-pos).ZeroY().normalized;
				
							   
				// Facing is only changed when there is a usable direction, so a near-zero velocity
				// is never normalized into facing.
				if(vel.magnitude > 0.02f)
				{
					facing = vel.normalized;
				}
			}
			else
			{
				float[] t = new float[3];
				Ball._.SolveIntercept(t,pos,pace*2);
				// A negative time means no intercept, so the slide simply follows the stick. If an
				// intercept exists but a stick pushed past 0.1 points more than 45 degrees away
				// from it, the stick direction wins.
				if(t[0] >= 0.0f)
				{
					vel = pace*(Ball._.FuturePosition(t[0]).ZeroY()-pos).normalized;
					if(captain.input.stick[0].dir.magnitude > 0.1f && Vector3.Angle(vel,captain.input.stick[0].dir) > 45.0f)
					{
						vel = captain.input.stick[0].dir*pace;
					}
				}
				else
				{
					vel = captain.input.stick[0].dir*pace;
				}
				
			}
			
			// Human slide speed is 2.5 times pace times the clamped dot of stick and direction.
			// Example: pace 8 and dot 0.5 give 10, while a perpendicular or released stick gives
			// 0, so the loop ends on its first speed check.
			if(ai == false)
			{
				float dot = Vector3.Dot(captain.input.stick[0].dir,vel.normalized);
				vel = vel*2.5f*Mathf.Lerp(0.0f,1.0f,Mathf.Clamp01(dot));
			}
				
			playerPlatform.AnimStartSlide();
			
			// The mark index is only used while it is non-negative and the player is inside the
			// pitch.
			int tid = TackleMarks._.AddMark(pos,facing);
			
			bool ballTouched = false;
			bool hitPlayer = false;
			bool ballReleased = false;
			List<Player> hitAlready = new List<Player>();
			Dictionary<Player,bool> whoHit = new Dictionary<Player,bool>();
			
			Vector3 velOnBallContact = Vector3.zero;
			Vector3 ballVelOnContact = Ball._.vel;
			
			Player possessor = null;
			
			bool particlesPlayed = false;
			bool magnetUsed = false, flicked = false;
			
			bool touchedGK = false;
			
			while(Loop())
			{
				if(ai == false)
				{
					// Human slides turn 10% toward the stick each tick, and AI slides turn 13%
					// toward their own velocity. Turning past 90 degrees from vel triggers the
					// stronger braking below.
					facing = Vector3.Slerp(facing,captain.input.stick[0].dir,0.1f).normalized;
				}
				else
				{
					facing = Vector3.Slerp(facing,vel.ZeroY().normalized,0.13f).normalized;
				}
				
				bool hitBallNow = false;
				// The ball counts as near if it is close to a point one unit ahead of the body on
				// the ground, or close to the body itself.
				Vector3 feetPos = (pos+facing*1f).ZeroY();
				
				float bdist2 = Vector3.Distance(Ball._.pos.ZeroY(),feetPos);
				float bdist = Mathf.Min(bdist2,ballDistance);
				
				// Once the opposing keeper is within 1.5 of a low ball, touchedGK stays true and
				// this slide can no longer touch the ball.
				if(captain.other.keeper.ballDistance < 1.5f)
				{
					if(Ball._.pos.y < 1.5f)
					{
						touchedGK = true;
					}
				}
				if(bdist < 0.75f)
				{
					if(Ball._.pos.y < 1.5f && touchedGK == false)
					{
						Referee._.SetLastTouch(this,false,true);

					
						// The first contact stores the slide velocity and sets hitBallNow, which
						// the foul test below uses for this tick only.
						if(ballTouched == false)
						{
							velOnBallContact = vel;
						
							Referee._.InformOfSlideBallTouch();
							
							ballTouched = true;
							hitBallNow = true;
						}
						
						// The ball is released once, when its velocity relative to the slider
						// along the slide direction exceeds 20. It then gets half the contact
						// velocity plus 3 upward, and humans add stick times a third of the
						// contact speed. Example: contact speed 20 gives 10 forward and 3 up, plus
						// stick times 6.67. Below that threshold the ball is pulled in by Magnet
						// instead.
						if(ballTouched && ballReleased == false)
						{
							Vector3 ballVelReaction;
							float factor = 0.5f;
							
							
							if(ai)
							{
								ballVelReaction = velOnBallContact*factor+Vector3x.Y*3.0f;
							}
							else
							{
								ballVelReaction = velOnBallContact*factor+Vector3x.Y*3.0f+captain.input.stick[0].dir*velOnBallContact.magnitude/3;
							}
							
							Vector3 relBallVel = Ball._.vel-vel;
							
							if(vel.magnitude > 0.01f)
							{
								float indot = Vector3.Dot(vel.normalized,relBallVel);
																
								if(magnetUsed == false && Mathf.Abs(indot) > 20.0f)
								{
									Ball._.vel = ballVelReaction;
									ballReleased = true;
								}
								else
								{									
									Magnet(Ball._,4.0f,0.6f,1.0f,0.11f);
								}
							}
						}
												
						// These run on every tick the ball is in reach, so slideCount grows per
						// tick of contact and any possession is cleared each time.
						Referee._.SetLastTouch(this,false,true);
						
						Referee._.slideCount++;
						Master._.ClearAnyPossessorAndNotify();
					}
				}
				
				// The possessor is remembered across ticks, so a slide can still hit the player
				// who held the ball when it started.
				if(Master._.currentPossessor != null)
				{
					possessor = Master._.currentPossessor;
				}
				
				if(possessor == null && gameTime-Master._.lastPossessionLossTime < 0.5f)
				{
					// Grace period for when the player may have
					// lost possession in this tick
					possessor = Master._.lastPossessor;
				}
				
				if(possessor != this && possessor != null && hitPlayer == false && possessor.captain != captain)
				{
					float d1 = Vector3.Distance(possessor.pos.ZeroY(),feetPos);
					float d2 = Vector3.Distance(possessor.pos.ZeroY(),pos);
					float d3 = Mathf.Min(d1,d2);
					
					if(d3 < 0.85f)
					{
						// Only one player is hit per slide, and only an opposing possessor. It is
						// a foul if the ball was never touched. It is also a foul if the ball was
						// first touched on this same tick, the player was reached by a wider
						// margin than the ball (d3-0.85 < bdist-0.75), and the possessor had the
						// ball. Example: d3 0.5 and bdist 0.6 give -0.35 < -0.15. A touch on an
						// earlier tick makes it clean.
						hitPlayer = true;
						// From this tackle hit, does the ball come close to the possessor?
						bool isFoul = ballTouched == false || (hitBallNow && (d3-0.85f < bdist-0.75f && (possessor.ballDistance < 0.5f || possessor.ballDistance <= d2)));
						// Cosine between the possessor's facing and the direction to the slider: 1
						// means tackled from the front, -1 from behind.
						float ang = Vector3.Dot((pos-possessor.pos).normalized,possessor.facing);
						SendMessage(possessor,new Messages.SlideTackled(this,isFoul,ang));
					}
				}
				
			
				// Braking input, or facing turned away from the motion, decays speed 8% per tick
				// instead of 4%. From 20, it drops below 6 after about 15 ticks rather than 30.
				if((ai == false && captain.input.CheckSlideBreak()) || Vector3.Dot(facing,vel.normalized) < 0.0f)
				{
					if(particlesPlayed == false)
					{
						playerPlatform.SlideParticles();
					}
					particlesPlayed = true;
					
					vel = vel*0.92f;
				}
				else
				{
					vel = vel*0.96f;
				}
				
				if(vel.magnitude < 6.0f)
				{
					break;
				}
				
				if(Master.WithinPitchBounds(pos) && tid >= 0)
				{
					TackleMarks._.UpdatePos(tid,pos);
				}
				
				yield return null;
			}
			
			playerPlatform.AnimEndSlide();
			
			// After the short pause the player returns to base state, but only if joystick control
			// ended mid-slide.
			yield return _Pause_(0.2f);
			
			if(endJoytsickControl)
			{
				interruptable = true;
				
				SendMessage(this,new Messages.Player_GoToBaseState());
			}
		}	
		
		public IEnumerable _Volley_()
		{
			OnExit(()=>
				{
					return true;
				});
			yield return initialised;
			
			// Balls above 1.5 are headed and lower balls are slid at, both as human actions.
			if(Ball._.pos.y > 1.5f)
			{
				yield return _Header_(false);
			}
			else
			{
				yield return _Slide_();
			}
		}
		
		public IEnumerable _Header_(bool ai = false)
		{
			bool endJoytsickControl = false;
			bool interruptable = false;
			
			// busy is set without saving it, and the exit callback clears it to false and drops
			// the player back to the ground.
			busy =true;
			joyLock = false;
			actionInProgress = true;
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					joyLock = false;
					captain.ClearJoyPlayer();
					endJoytsickControl = true;
					return true;
				});
			On(typeof(Messages.BeginJoytsickControl),(m)=>
				{
					captain.ClearJoyPlayer(true);
					captain.SetJoyPlayer(this);
					return true;
				});
			On(typeof(Messages.SlideTackled),(m)=>
				{
					// Nothing here
					return true;
				});
				
			OnExit(()=>
				{
					joyLock = false;
					busy = false;
					pos = pos.ZeroY();
					playerPlatform.AnimNormal();
					actionInProgress = false;
					
					return true;
				});
			
			OnInterruptableQuery(()=>{return interruptable;});
			
			yield return initialised;
		
			if(ai == false)
			{
				// A human header averages the current velocity with the stick direction at full
				// pace.
				vel = (vel+captain.input.stick[0].dir*pace)*0.5f;
			}
			
			if(vel.magnitude > 1.0f)
			{
				facing = vel.normalized;
			}
			else
			{
				FaceBall();
			}
			
			bool scissor = false;
			
			if(scissor)
			{
				playerPlatform.AnimScissorKick();
				joyLock = false;
				
				vel = Vector3.zero;
				float start = gameTime;
				
				while(Loop())
				{
					float t = gameTime-start;
					float a = 225.0f;
					float xm = t-0.26666f;
					
					float pw = 1.0f - a * xm*xm;
					
					vel = Ball._.pos-pos;
					
					if(
						(
							Debugging.DAFn()?
							(
								(pos-Ball._.pos).ZeroY().magnitude < 1.5f && Ball._.pos.y > 1.0f && Ball._.pos.y < 2.5f && pw > 0.0f
							):
							((pos.ZeroY()+1.8f*Vector3x.Y-Ball._.pos).magnitude < 1.2f && pw > 0.0f)
						)
					)
					{
						Vector3 dv = Ball._.vel*0.5f-facing*25*pw+Vector3x.Y*4.0f*pw;
						dv = Vector3.ClampMagnitude(dv,28.0f);
						Ball._.SetVelocity(dv);
					}
					
					if(t > 0.5f)
					{
						vel = Vector3.zero;
					}
					
					if(t > 2.0f)
					{
						break;
					}
					yield return null;
				}
				if(endJoytsickControl)
				{
					interruptable = true;
					
					SendMessage(this,new Messages.Player_GoToBaseState());
				}
			}
			else
			{
				playerPlatform.AnimHeader();
				float start = gameTime;
			
				bool touched = false;
				
				Vector3 trackVel = Vector3.zero;
				Vector3 originalVel = vel;
			
				while(Loop())
				{
					if(ballDistance > 10.0f)
					{
						if(gameTime-start > 0.25f)
						{
							joyLock = false;
						}
					}
					
					// Only one touch per header: the ball must be within 1 and within 0.5 of head
					// height, 1.8 above the body's position.
					if(touched == false && ballDistance < 1.0f)
					{
						if(Mathf.Abs(Ball._.pos.y-(pos.y+1.8f)) < 0.5f)
						{
							Referee._.headerCount++;
							
							float hs = Ball._.pos.y;
							
							// Contact in the first 0.3 s is a proper header with sound and referee
							// notice. Later contact only deflects the ball along facing and sets
							// the last touch.
							if(((gameTime-start) >= 0.0f && (gameTime-start) <= 0.3f))
							{
								AudioManager._.Header();
							
								if(ai == false)
								{
									// bvh is ball height relative to 1.6 above the feet, clamped
									// to ±1. The aim is facing minus the ball's incoming
									// direction, raised by bvh. The result is clamped to 26 before
									// the no-stick lift of 7, so speed can exceed 26: (24,0,10)
									// becomes about 26.9.
									bool nostick = captain.input.stick[0].dir.magnitude < 0.1f;
									float bvh = Mathf.Clamp(hs-(pos.y+1.6f),-1.0f,1.0f);
									Vector3 bvel = (facing-(Ball._.vel.ZeroY().normalized)).normalized;
									bvel += Vector3x.Y*bvh;
									
									Vector3 nvel = DeflectBall2(bvel,1.5f)+vel+captain.input.stick[0].dir*8.0f+Vector3x.Y*bvh*4.0f;
									
									nvel = Vector3.ClampMagnitude(nvel,26.0f);
									
									if(nostick == true)
									{
										nvel.y += 7.0f;
									}
									
									Ball._.SetVelocity(nvel);
								}
								else
								{
									// AI headers mix half the ball's velocity with 1.5 times the
									// player's, lifted by 3 minus half the ball height. A ball at
									// 2 m gets 2 upward.
									Vector3 nvel = Ball._.vel*0.5f+vel*1.5f+Vector3x.Y*(3.0f-Ball._.pos.y*0.5f);
									nvel = Vector3.ClampMagnitude(nvel,26.0f);
									Ball._.SetVelocity(nvel);
								}
								
								touched = true;
								
								
								Referee._.InformOfHeaderBallTouch();
							}
							else
							{
								Vector3 af = DeflectBall(facing,1.2f)+vel;
								af = Vector3.ClampMagnitude(af,26.0f);
								Ball._.SetVelocity(af);
								
								touched = true;
							}
							
							
							Referee._.SetLastTouch(this,false,true);
							
												}
					}
					
					// this is to bring the player to
					// the ball while jumping
					Vector3 d = (Ball._.pos - pos);
					// The pull toward the ball is added only during the first 0.5 s and while the
					// current motion still heads toward the ball. Each addition is capped at 30
					// and shrinks to a fifth every tick.
					if(Vector3.Dot(originalVel+trackVel,d) > 0.0f)
					{
						if(gameTime-start < 0.5f)
						{
							trackVel += Vector3.ClampMagnitude(d.ZeroY()*100.0f,30.0f);
						}
					}
					
					// Height move here
					if(gameTime-start < 0.7f)
					{
						// For 0.7 s the body rises 20% of the gap toward the height that puts the
						// head at the ball, clamped to 0..1.5. A ball at 2.8 targets 1.0, so the
						// first tick lifts to 0.2. After that, height drops 15% per tick.
						Vector3 raised = pos;
						raised.y = raised.y+(Ball._.pos.y-1.8f-raised.y)*0.2f;
						raised.y = Mathf.Clamp(raised.y,0.0f,1.5f);
						pos = raised;
					}
					else
					{
						Vector3 lowered = pos;
						lowered.y = lowered.y*0.85f;
						pos = lowered;
					}
					
					trackVel = trackVel*0.2f;
					
					// Run-up speed fades slowly during the jump and faster once landing starts;
					// the whole header ends after 1 s.
					if(gameTime-start > 0.7f)
					{
						originalVel = originalVel*0.94f;
					}
					else
					{
						originalVel = originalVel*0.99f;
					}
					
					vel = originalVel+trackVel;
					
					if(gameTime-start > 1.0f)
					{
						break;
					}
					yield return null;
				}
					
				joyLock = false;
				
				if(endJoytsickControl)
				{
					interruptable = true;
					SendMessage(this,new Messages.Player_GoToBaseState());
				}
			}
		}
		
		/// <summary>
		/// Standing tackle. human enables slide input during the steal and the return to base state
		/// afterwards.
		/// </summary>
		public IEnumerable _Steal_(bool human = true)
		{
			joyLock = true;
			OnExit(()=>
				{
					playerPlatform.AnimEndTackle();
					busy = false;
					joyLock = false;
					return true;
				});
			
			bool endJoytsickControl = false;
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					captain.ClearJoyPlayer();
					endJoytsickControl = true;
					return true;
				});

			busy = true;
			On(typeof(Messages.KnockedYou),(m)=>
				{
					return true;
				});
			
			
			yield return initialised;
			
			float start = gameTime;
			
			bool touched = false;
			
			bool sticky = false;
			
			// Entry speed is capped at 5 so the tackle starts from a near-standing approach.
			vel = Vector3.ClampMagnitude(vel,5.0f);
			
			bool tackleStarted = false;
			
			while(Loop())
			{
				// Check is the possessor still here? :)
				Player poss = Master._.currentPossessor;
				
				// If the possessor is within 1 and faces the tackler (dot above 0.5, within 60
				// degrees), the tackler circles at one unit. This lasts up to 0.5 s, and then the
				// whole steal ends.
				if(poss != null)
				{
					if(Vector3.Distance(poss.pos,pos) < 1.0f)
					{
						// Is he facing me?
						if(Vector3.Dot(poss.facing,(poss.pos-pos).normalized) > 0.5f)
						{
							float dist = Vector3.Distance(poss.pos,pos);
							
							// Near-coincident players are separated first so the offset below can
							// be normalized.
							if(dist < 0.02f)
							{
								pos = poss.pos + facing*1f;
							}
							
							float startTime = gameTime;
							// Run around him
							while(Loop())
							{
								// With both vectors on the ground the first cross product is
								// vertical, and its sign says which side the tackler is on. It is
								// nudged off zero so the second cross always gives a horizontal
								// tangent to circle along.
								Vector3 ccw = Vector3.Cross(poss.facing,poss.pos-pos);
								
								if(Mathf.Abs(ccw.y) < 0.001f)
								{
									ccw.y = 0.001f;
								}
								
								ccw = (Vector3.Cross(poss.pos-pos,ccw)).normalized;
								
								Vector3 D = (pos-poss.pos).normalized * 1.0f;
								
								pos = poss.pos + D;
								vel = ccw * 1.0f;
								FacePosition(poss.pos);
								
								if(gameTime-startTime > 0.5f || ballDistance > 5f)
								{
									break;
								}
								
								yield return null;
							}
							yield break;
						}
					}
				}
				
				// Bumping the possessor switches to chasing the knocker; reaching the ball ends
				// the steal.
				if(CollisionResponseWithPossessor())
				{
					yield return _ChaseKnocker_(Master._.currentPossessor);
				}
				else if(touchingBall )
				{
					break;
				}
				
				if(human && captain.input.CheckSlide())
				{
					joyLock = false;
					yield return _Volley_();
					break;
				}
				
				// A steal lasts at most 0.5 s, or less if the ball goes more than 5 away.
				if(gameTime-start > 0.5f || ballDistance > 5f)
				{
					break;
				}
				
				if((interceptTime < 1.0f && tackleStarted == false) || ballDistance < 4.0f)
				{
					// The tackler only moves to the intercept point when it lies on the ball's
					// side. Within 0.3 of it the tackler stops and, for a high ball, waits for it.
					if(Vector3.Dot(interceptPosition-pos,Ball._.pos-pos) > 0.0f)
					{
						if(Vector3.Distance(interceptPosition.ZeroY(),pos) > 0.3f)
						{
							ChaseBall();
						}
						else
						{
							vel = Vector3.zero;
							
							if(Ball._.pos.y > 1.5f)
							{
								playerPlatform.AnimWaitAirBall();
							}
						}
					}
				}
				
				if(tackleStarted == false)
				{
					playerPlatform.AnimStartTackle();
					tackleStarted = true;
				}
				
				// A ball within 0.5 of the foot point 0.6 ahead, or of the body, is pulled in, and
				// any other possessor is told to lose the ball.
				if(
					(tackleStarted && Vector3.Distance(pos+facing*0.6f,Ball._.pos) < 0.5f) || 
					Vector3.Distance(pos*1,Ball._.pos) < 0.5f
				)
				{
					Magnet(Ball._,4.0f,0.6f,0.2f,0.11f);
					if(Master._.currentPossessor != null && Master._.currentPossessor != this)
					{
						SendMessage(Master._.currentPossessor,new Messages.LosePossession());
					}
				}
				
				vel*=0.96f;
				
				yield return null;
			}
			
			if(tackleStarted)
			{
				playerPlatform.AnimEndTackle();
			}
			
			if(human == true)
			{
				if(endJoytsickControl)
				{
					SendMessage(this,new Messages.Player_GoToBaseState());
				}
			}
		}	
		
		
		
		/// <summary>
		/// Falls after a SlideTackled message; the cast assumes that message type and reads its
		/// foul flag.
		/// </summary>
		public IEnumerable _TackleFall_(ProcMessage tackleMessage)
		{
			Player perp = (tackleMessage as Messages.SlideTackled).perpetrator;
			bool foul = (tackleMessage as Messages.SlideTackled).isFoul;

			// Further tackles during the fall are absorbed without effect.
			On(typeof(Messages.SlideTackled), (m)=>
				{
					// Tookles you again?
					return true;
				});
			
			bool getUp = false;
			On(typeof(Messages.Player_GetUp), (m)=>
				{
					// get up early
					getUp = true;
					return true;
				});
			
			
			OnExit(()=>
				{
					playerPlatform.AnimEndTackleFall();
					busy = false;
					return true;
				});
			
			
			bool endJoytsickControl = false;
			
			bool interruptable = false;
			
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					captain.ClearJoyPlayer();
					endJoytsickControl = true;
					return true;
				});
			OnInterruptableQuery(()=>{return interruptable;});
			
			busy = true;
			
			yield return initialised;
			
			vel *= 0.5f;
			
			playerPlatform.AnimStartTackleFall();
			
			AudioManager._.Crunch();
			
			// start is taken before the 0.5 s pause, so the one-second slowdown loop counts the
			// pause too.
			float start = gameTime;
			vel = Vector3.ClampMagnitude(vel,5.0f);
			vel = ExtensionMethods.Increase(vel,3.0f);
			yield return _Pause_(0.5f);
			while(Loop())
			{
				vel = ExtensionMethods.Reduce(vel,0.14f);
				
				if(gameTime-start > 1.0f)
				{
					break;
				}
				
				yield return null;
			}
			
			vel = Vector3.zero;
			float getupstart = gameTime;
			// A fouled player stays down up to 4 s unless told to get up; otherwise the player
			// rises at once. Both then wait a further 2 s.
			if(foul)
			{
				while(Loop())
				{
					if(gameTime-getupstart > 4.0f)
					{
						break;
					}
					if(getUp)
					{
						break;
					}
					yield return null;
				}
			}
			
			playerPlatform.AnimEndTackleFall();
			
			yield return _Pause_(2.0f);
			
			if(endJoytsickControl)
			{
				interruptable = true;
				SendMessage(this,new Messages.Player_GoToBaseState());
			}
		}
		
		/// <summary>
		/// Claims possession at once and blocks the joystick until the ball is reached. Then human
		/// sides continue in joystick control as a pass receiver, and others in possession AI.
		/// Losing possession first ends the wait.
		/// </summary>
		public IEnumerable _WaitForPassFrom_(Player from)
		{
			OnExit(()=>
				{
					joyBlock = false;
					busy = false;
					return true;
				});
			
			On(typeof(Messages.LosePossession),(a) =>
				{
					TerminateMyself();
					return true;
				});

			yield return initialised;
			
			Master._.SetPossessor(this);
			busy = true;
			joyBlock = true;
			while(Loop())
			{
				if(touchingBall)
				{
					break;
				}
				yield return null;
			}
			busy = false;
			joyBlock = false;
			
			if(captain.isHuman)
			{
				ReplaceMyself(_JoystickControl_(true));
			}
			else
			{
				ReplaceMyself(_InPossessionAI_(true));
			}
		}
		
		/// <summary>
		/// True when another player holds the ball within 1 unit and still holds it after being
		/// sent KnockedYou. Possession is read again after the message, so a cleared possession
		/// gives false.
		/// </summary>
		bool CollisionResponseWithPossessor()
		{
			if(Master._.currentPossessor != null && Master._.currentPossessor != this)
			{
				float distToPlayer = (pos-Master._.currentPossessor.pos).magnitude;
			
				if(distToPlayer < 1f)
				{
					SendMessage(Master._.currentPossessor,new Messages.KnockedYou(this));
					if(Master._.currentPossessor != null)
					{
						return true;
					}
					return false;
				}
				else
				{
					return false;
				}
			}
			return false;
		}
		
		void ShowAimMarker()
		{
		}
		
		void HideAimMarker()
		{
		}
		
		/// <summary>
		/// Joystick control loop. Before initialisation it releases the previous joy player's lock
		/// and makes this player the joy player. On exit it clears the joy player only if it is
		/// still this player.
		/// </summary>
		public IEnumerable _JoystickControl_(bool receivePass = false)
		{
			On(typeof(Messages.Player_GoToBaseState),(m)=>
				{
					TerminateMyself();
					return true;
				});
			
			On(typeof(Messages.Player_GoToBaseJoystickControl),(m)=>
				{
					TerminateSubProc(true);
					return true;
				});
			
			On(typeof(Messages.ChaseBall),(m)=>
				{
					return true;
				});
			
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					TerminateMyself();
					return true;
				});
			
			OnExit(()=>
				{
					if(captain.joyPlayer == this)
					{
						captain.ClearJoyPlayer();
					}
		
					HideAimMarker();
					
					return true;
				});
			
			if(captain.joyPlayer != null && captain.joyPlayer.joyLock == true)
			{
				captain.joyPlayer.joyLock = false;
			}
			if(captain.joyPlayer != this)
			{
				captain.ClearJoyPlayer(true);
				captain.SetJoyPlayer(this);
			}
			yield return initialised;
			
			if(receivePass == true)
			{
				yield return _ReceivePass_();
			}
			
			while(Loop())
			{
				ShowAimMarker();
				
				UpdateInterceptCalculationNow();
				
				InputMoveRun();
				
				// Keeps the player within 2 units outside the pitch lines and on the ground.
				pos = pos.Clamp(new Vector3(-Tunables.pitchWidth-2.0f,0.0f,-Tunables.pitchLength-2f),new Vector3(Tunables.pitchWidth+2.0f,0.0f,Tunables.pitchLength+2f));
				
				// stopping the player from crashing into the keeper
				Vector3 d1 = captain.other.keeper.pos - pos;
				float dd1 = d1.magnitude;
				
				// Near the opposing keeper, speed is halved each tick; within 1.5 the player is
				// pushed back along the keeper line. At under 0.01 there is no direction, so the
				// player is stopped instead.
				if(dd1 < 2.0f)
				{
					vel = vel*0.5f;
				}
				
				if(dd1 < 0.01f)
				{
					vel = Vector3.zero;
				}
				else if(dd1 < 1.5f)
				{
					pos = captain.other.keeper.pos+(pos-captain.other.keeper.pos).ClampMagnitudeMinimum(1.0f);
				}
				
				
				// Last minute corrections...
				
				if(Referee._.setPlayInAction == false)
				{
					if(CollisionResponseWithPossessor())
					{
						yield return _ChaseKnocker_(Master._.currentPossessor);
						if(captain.input.CheckTackle())
						{
							yield return _Steal_();
						}
					}
					else if(touchingBall)
					{
						yield return _InPossession_();
					}
					else if(captain.input.CheckSlide())
					{
						yield return _Volley_();
					}
					else if(interceptTime < 1.0f && captain.input.CheckTackle())
					{
						yield return _Steal_();
					}
				}
				else if(captain.exclusionDistance > 0.0f)
				{
					float dxb = Vector3.Distance(Referee._.setPlayBallPosition,pos);
					
					Vector3 v0 = (pos-Referee._.setPlayBallPosition).normalized*(captain.exclusionDistance+0.2f) + Referee._.setPlayBallPosition;
					v0 = v0.ZeroY();
					
					if(dxb < captain.exclusionDistance-0.1f)
					{
						yield return _RunToPosition_(v0);
					}
					else if(dxb < captain.exclusionDistance+0.2f)
					{
						pos = v0;
					}
					
					ConstrainToPitch(0,0);
				}
				
				// Control passes to whoever the captain now has as joy player, so this loop ends.
				if(captain.joyPlayer != this)
				{
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Set-play variant: it records this player as last touch with the true flag, skips pitch
		/// clamping and keeper avoidance, and only reacts to slide input.
		/// </summary>
		public IEnumerable _JoystickControlSetPlay_()
		{
			On(typeof(Messages.EndJoystickControl),(m)=>
				{
					TerminateMyself();
					return true;
				});
			
			OnExit(()=>
				{
					if(captain.joyPlayer == this)
					{
						captain.ClearJoyPlayer();
					}
		
					HideAimMarker();
					
					return true;
				});
			
			if(captain.joyPlayer != null && captain.joyPlayer.joyLock == true)
			{
				captain.joyPlayer.joyLock = false;
			}
			
			if(captain.joyPlayer != this)
			{
				captain.ClearJoyPlayer(true);
				captain.SetJoyPlayer(this);
			}
			
			Referee._.SetLastTouch(this,true);
			
			yield return initialised;

			while(Loop())
			{
				ShowAimMarker();
				
				InputMoveRun();
				
				if(captain.exclusionDistance > 0.0f)
				{
					float dxb = Vector3.Distance(Referee._.setPlayBallPosition,pos);
					
					Vector3 v0 = (pos-Referee._.setPlayBallPosition).normalized*(captain.exclusionDistance+0.2f) + Referee._.setPlayBallPosition;
					v0 = v0.ZeroY();
					
					if(dxb < captain.exclusionDistance-0.1f)
					{
						yield return _RunToPosition_(v0);
					}
					else if(dxb < captain.exclusionDistance+0.2f)
					{
						pos = v0;
					}
				}
				
				if(captain.input.CheckSlide())
				{
					yield return _Volley_();
				}
				
				yield return null;
			}
		}
	}
}
