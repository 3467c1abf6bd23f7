/*
 * Drives the player's sprite rig from gameplay events. OnEnable subscribes to the projectile's
 * movement events and to the avatar's aim, crawl, ability, death and resurrect events, and turns
 * them into animator triggers and bools; OnDisable removes the same handlers. Movement and aiming
 * set the transform rotation. Each LateUpdate first applies a spring-damped squash and stretch to
 * root1 from the distance moved since the last frame, then reads that rotation back through
 * FaceDirection to flip the rig and turn the look and aim bones. ShowFullHand and ShowEmptyHand
 * swap the hand objects, and for daggers they spawn or destroy a single prefab kept in daggerView.
 */
using System;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen.FX;
using static Galnefen.VoHelp2D;


namespace BeastBreaker.Player
{
  public class AvatarView : FXAnimationPlayer
  {
    [Header("AvatarView")]
    public Avatar avatar;
    public Projectile projectile;
    
    [Header("Bones")]
    public Transform root1;
    public Transform root2;
    public Transform lookBone;
    public Transform aimBone;
    public ParticleSystem trail;
    
    [Header("Stretch")]
    public float stretchThreshold = 0.4f;
    public float stretchMod = 1f;
    public float stretchMax = 0.8f;
    public float exaggerateX = 1.1f;
    public float stretchSpring = 10f;
    public float stretchDamp = 10.0f;
    
    [Header("Hands/Weapons")]
    public GameObject emptyHandGameObject;
    public GameObject fullHandGameObject;
    /// <summary>
    /// ShowFullHand enables the objects of every entry whose type equals the first weapon part's
    /// type, while ShowEmptyHand disables the objects of all entries.
    /// </summary>
    public WeaponObjects[] weaponObjects;
    
    [Header("Flip")]
    public Transform[] leftFacingParts;
    public Transform[] rightFacingParts;
    
    [Header("Sounds")] 
    [FMODUnity.EventRef]
    public string drawSwordSound;
    [FMODUnity.EventRef]
    public string drawBowSound;
    [FMODUnity.EventRef]
    public string drawHammerSound;
    [FMODUnity.EventRef]
    public string drawDaggerSound;

    private static readonly int Crawl = Animator.StringToHash("Crawl");
    private static readonly int Idle = Animator.StringToHash("Idle");
    private static readonly int IdleAiming = Animator.StringToHash("IdleAiming");
    private static readonly int StopCrawl = Animator.StringToHash("StopCrawl");
    private static readonly int Die = Animator.StringToHash("Die");
    private static readonly int StopSide = Animator.StringToHash("StopSide");
    private static readonly int StopUp = Animator.StringToHash("StopUp");
    private static readonly int StopDown = Animator.StringToHash("StopDown");
    private static readonly int Run = Animator.StringToHash("Run");
    private static readonly int IsMoving = Animator.StringToHash("IsMoving");
    
    private float stretch;
    private float stretchVel;

    /// <summary>
    /// Position at the previous LateUpdate; it is set in OnEnable so the first frame after enabling
    /// does not measure a jump from a stale position.
    /// </summary>
    private Vector2 lastPos;
    /// <summary>
    /// Dagger spawned by ShowFullHand; while it is non-null no second one is spawned, and
    /// OnAbilityStart uses it to decide whether to clear the hand.
    /// </summary>
    private GameObject daggerView;
    private float crawlTimeStart;
    /// <summary>
    /// Keeps OnAim from firing the IdleAiming trigger again on every aim update; OnStopAiming
    /// clears it.
    /// </summary>
    private bool isAiming;

    protected override void OnEnable()
    {
      base.OnEnable();

      lastPos = transform.position;

      if (projectile != null)
      {
        projectile.onStartMove += OnStartMove;
        projectile.onTakeStep += OnTakeStep;
        projectile.onImpact += OnImpact;
        projectile.onEndMove += OnEndMove;
      }
      
      if (avatar != null)
      {
        avatar.onLeaveOverlapStart += OnLeaveOverlapStart;
        avatar.onLeaveOverlapStop += OnLeaveOverlapStop;
        avatar.onAimingStart += OnAim;
        avatar.onAimingStop += OnStopAiming;
        avatar.onAbilityStart += OnAbilityStart;
        avatar.entity.onDie += OnDie;
        avatar.entity.onResurrect += OnResurrect;

        ShowEmptyHand();
      }
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      
      if (projectile != null)
      {
        projectile.onStartMove -= OnStartMove;
        projectile.onTakeStep -= OnTakeStep;
        projectile.onImpact -= OnImpact;
        projectile.onEndMove -= OnEndMove;
      }
      
      if (avatar != null)
      {
        avatar.onLeaveOverlapStart -= OnLeaveOverlapStart;
        avatar.onLeaveOverlapStop -= OnLeaveOverlapStop;
        avatar.onAimingStart -= OnAim;
        avatar.onAimingStop -= OnStopAiming;
        avatar.onAbilityStart -= OnAbilityStart;
        avatar.entity.onDie -= OnDie;
        avatar.entity.onResurrect -= OnResurrect;
      }
    }

    private void LateUpdate()
    {
      // Squash and stretch
      var pos = (Vector2)transform.position;
      // Worked example: a 60-unit jump gives 0.6, minus the 0.4 threshold leaves 0.2, which with
      // stretchMod 1 adds 0.2 to stretchVel.
      var stretchMag = ( lastPos - pos ).magnitude * 0.01f; 
      lastPos = pos;

      stretchMag = Mathf.Max( stretchMag - stretchThreshold, 0f );
      stretchVel += stretchMag * stretchMod;
			
      stretch += stretchVel * Time.deltaTime;
      // Reaching either bound zeroes the velocity, so it stops pushing against the clamp on later
      // frames.
      if ( stretch < -stretchMax || stretch > stretchMax )
      {
        stretchVel = 0f;
      }
      stretch = Mathf.Clamp( stretch, -stretchMax, stretchMax );
      stretchVel -= ( stretchSpring * stretch + stretchVel * stretchDamp ) * Time.timeScale;
			
      // Positive stretch widens X and shortens Y, and negative stretch does the reverse; stretch
      // 0.1 with exaggerateX 1.1 gives a scale of (1.11, 0.9). The facing update after this reads
      // the rotation set by OnTakeStep or OnAim.
      root1.localScale = new Vector3( 1f + stretch * exaggerateX, 1f - stretch, 1f );
      
      // Player rotation
      FaceDirection(transform.rotation.eulerAngles.z.GetVector());
    }

    private void OnStartMove( Projectile projectile )
    {
      ShowFullHand();
      animator.SetTrigger(Run);
    }

    private void OnTakeStep( Projectile projectile, int stepCount, MovePath movePath )
    {
      animator.SetBool(IsMoving, true);

      transform.rotation = projectile.moveDir.GetQuaternion();

      // The stop animation starts on the final step, ahead of OnEndMove, which calls it again;
      // both also zero stretch but leave stretchVel as it is.
      if ( projectile.stepsRemaining <= 1 )
      {
        PlayStopAnimation(projectile);
        stretch = 0f;
      }
    }
    
    private void OnImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
    {}

    private void OnEndMove( Projectile projectile, MovePath movePath )
    {
      PlayStopAnimation(projectile);
      stretch = 0f;
    }

    private void OnAim(Vector2 dir)
    {
      transform.rotation = dir.GetQuaternion();
      
      if (!isAiming)
      {
        animator.SetTrigger(IdleAiming);
        isAiming = true;
      }
    }
    
    private void OnStopAiming()
    {
      animator.SetTrigger(Idle);
      aimBone.rotation = Quaternion.identity;
      isAiming = false;
    }
    
    private void OnLeaveOverlapStart()
    {
      ShowEmptyHand();
      animator.SetTrigger(Crawl);
      crawlTimeStart = Time.time;
    }
    
    private void OnLeaveOverlapStop()
    {
      float crawlTime = Time.time - crawlTimeStart;

      ShowFullHand();
      
      // Crawls shorter than 0.15 s skip the stop-crawl animation: ending 0.1 s after the start
      // fires Idle, and ending 0.2 s after it fires StopCrawl.
      if (crawlTime < 0.15f)
      {
        animator.SetTrigger(Idle);
      }
      else
      {
        animator.SetTrigger(StopCrawl);
      }
    }

    private void OnDie(DeathRecord record)
    {
      ShowEmptyHand();
      animator.SetBool(Die, true);
    }

    private void OnResurrect()
    {
      animator.SetBool(Die, false);
      animator.SetTrigger(Idle);
    }
    
    private void OnAbilityStart(Ability ability)
    {
      if (daggerView != null)
      {
        ShowEmptyHand();
      }
    }

    /// <summary>
    /// Picks the stop trigger by the dominant axis of moveDir. Equal magnitudes fall to the
    /// vertical branch, and a y of zero counts as down, so (0.7, 0.7) gives StopUp and (0, 0) gives
    /// StopDown.
    /// </summary>
    private void PlayStopAnimation(Projectile projectile)
    {
      animator.SetBool(IsMoving, false);

      if (Mathf.Abs(projectile.moveDir.x) > Mathf.Abs(projectile.moveDir.y))
      {
        // moving primarily sideways
        animator.SetTrigger(StopSide);
      }
      else
      {
        // moving primarily vertically
        if (projectile.moveDir.y > 0)
        {
          // moving up
          animator.SetTrigger(StopUp);
        }
        else
        {
          // moving down
          animator.SetTrigger(StopDown);
        }
      }
    }

    public void Signal_PlayDrawSound()
    {
      if (avatar == null)
      {
        return;
      }

      // Uses only the first weapon part's type, and types other than the four listed play no
      // sound; avatar.weapon and its first part must be set.
      switch (avatar.weapon.weaponParts[0].weaponType)
      {
        case WeaponType.Sword:
          SoundController.I.PlayOneShot(drawSwordSound);
          break;
        case WeaponType.Bow:
          SoundController.I.PlayOneShot(drawBowSound);
          break;
        case WeaponType.Hammer:
          SoundController.I.PlayOneShot(drawHammerSound);
          break;
        case WeaponType.Dagger:
          SoundController.I.PlayOneShot(drawDaggerSound);
          break;
      }
    }
    
    public void Signal_ShowWeapon()
    {
      // Forced means the dagger is only spawned when the selected ability is the weapon's first
      // player ability.
      ShowFullHand(true);
    }

    public void ShowFullHand(bool forced = false)
    {
      fullHandGameObject.SetActive(true);
      emptyHandGameObject.SetActive(false);

      if (avatar != null)
      {
        WeaponType weaponType = avatar.weapon.weaponParts[0].weaponType;
      
        foreach (WeaponObjects pair in weaponObjects)
        {
          if (pair.type != weaponType)
          {
            continue;
          }

          if (weaponType == WeaponType.Dagger)
          {
            Ability ability = avatar.weapon.selectedAbility;
            BattleAbilityRunner abilityRunner = ability != null ? ability.GetComponent<BattleAbilityRunner>() : null;
            Ability primaryAbility = avatar.weapon.playerAbilities[0];

            // Any of these skips the whole entry, including enabling its objects: no selected
            // ability, no projectile prefab, a dagger already shown, or a forced call while a
            // non-primary ability is selected. The null check on ability comes first, so
            // abilityRunner is only read when an ability exists.
            if (ability == null || abilityRunner.projectileData.prefab == null ||
                daggerView != null || (forced && ability != primaryAbility))
            {
              continue;
            }

            daggerView = Instantiate(abilityRunner.projectileData.prefab, fullHandGameObject.transform).gameObject;
            // The dagger is turned 180 degrees from the aim bone, moved 25 units along its own
            // right axis from the hand and shown at half its prefab scale.
            daggerView.transform.rotation =
              aimBone.rotation * Quaternion.Euler(0, 0, 180f);
            daggerView.transform.position = fullHandGameObject.transform.position +
                                            daggerView.transform.right * 25f;
            daggerView.transform.localScale *= 0.5f;
          }
          else
          {
            foreach (WeaponPart part in avatar.weapon.weaponParts)
            {
              if (part == null)
              {
                continue;
              }

              Color? color = part.color;
              
              // Tints colorSprite with the color of the first part that has one and then stops;
              // parts without a color are passed over.
              if (color != null && pair.colorSprite != null)
              {
                pair.colorSprite.color = color.Value;
                break;
              }
            }
          }
          
          foreach (GameObject go in pair.objects)
          {
            go.SetActive(true);
          }
        }
      }
    }

    public void ShowEmptyHand()
    {
      emptyHandGameObject.SetActive(true);
      fullHandGameObject.SetActive(false);
      
      foreach (WeaponObjects pair in weaponObjects)
      {
        foreach (GameObject go in pair.objects)
        {
          go.SetActive(false);
        }
      }

      if (daggerView != null)
      {
        Destroy(daggerView);
      }
    }

    /// <summary>
    /// Angles outside -90..90 face left: the x scale becomes 1, root2 turns by the negated angle
    /// and the aim uses the angle minus 180, so 150 degrees gives root2 -150 and aim -30. Otherwise
    /// the x scale becomes -1 and both use the angle unchanged, which is the sign IsFacingRight
    /// checks.
    /// </summary>
    public void FaceDirection( Vector2 direction, bool moveAimBone = true )
    {
      float aimAngle = 0f;
      
      // Clamp look rotation
      float lookAngle = direction.GetAngle();
      if ( lookAngle < -90f || lookAngle > 90f )
      {
        // Flip the Y
        root2.localRotation = Quaternion.AngleAxis( -lookAngle, Vector3.forward );
        transform.localScale = new Vector3( 1f, 1f, 1f );
        aimAngle = lookAngle - 180;

        foreach (Transform t in leftFacingParts)
        {
          t.gameObject.SetActive(true);
        }
        foreach (Transform t in rightFacingParts)
        {
          t.gameObject.SetActive(false);
        }
      }
      else
      {
        root2.localRotation = Quaternion.AngleAxis( lookAngle, Vector3.forward );
        transform.localScale = new Vector3( -1f, 1f, 1f );
        aimAngle = lookAngle;

        foreach (Transform t in leftFacingParts)
        {
          t.gameObject.SetActive(false);
        }
        foreach (Transform t in rightFacingParts)
        {
          t.gameObject.SetActive(true);
        }
      }

      if (moveAimBone)
      {
        aimBone.rotation = Quaternion.AngleAxis( aimAngle, Vector3.forward );
      }
    }

    /// <summary>
    /// Resets the velocity as well, because zeroing only stretch would let the remaining velocity
    /// push it out again on the next LateUpdate.
    /// </summary>
    public void CancelSquashAndStretch()
    {
      stretch = 0f;
      stretchVel = 0;
      root1.localScale = new Vector3(1f,1f,1f);
    }

    public bool IsFacingRight()
    {
      return transform.localScale.x < 0f;
    }

    [Serializable]
    public class WeaponObjects
    {
      public WeaponType type;
      public GameObject[] objects;
      public SpriteRenderer colorSprite;
    }
  }
}
