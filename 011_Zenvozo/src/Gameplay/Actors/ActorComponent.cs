using System;
using IceCream;
using IceCream.Attributes;
using IceCream.Debugging;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using IceCream.SceneItems;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Input;
using IceCream.Input;
using IceCream.SceneItems.Physics;
using IceCream.Framework;
using IceCream.Components;
using IceCream.Tweening;
using IceCream.Tweening.Cameras;
using IceCream.Farseer;
using Zenvozo.Gameplay.Collisions;
using Zenvozo.Gameplay.Cutscenes;
using IceCream.Framework.Managers;

namespace Zenvozo.Gameplay.Actors {
    /// <summary>
    /// Cette classe permet de definir les etats des acteurs (joueur et ennemis confondus).
    /// Elle permet de lier un comportement et plusieurs animations entre elles. C'est le premier composant à derivé
    /// du GameEntity, c'est a dire du composant qui defini les proprietes de collision.
    /// </summary>
    [IceComponent("ActorComponent")]
    public class ActorComponent : GameEntity {
        // -----------
        // PROPERTIES
        // -----------
        // Proprietes heritées/synthétiques:
        public CompositeEntity OwnerEntity { get; set; }
        /// <summary>
        /// True means facing left; Update copies it to the sprite's horizontal flip every frame.
        /// </summary>
        public bool IsReverse { get; set; }
        public ActorStates CurrentState { get; set; }
        public bool LockStatesWhenAttacking { get; set; }
        public bool IsAttacking { get; set; }
        /// <summary>
        /// Le composant qui definit le comportement de collision.
        /// </summary>
        public FarseerEntity CollisionEntity { get; set; }
        /// <summary>
        /// La masse du corps physique de l'entité.
        /// Impacte le saut et beaucoup d'autres choses
        /// </summary>
        public float Mass { get; set; }
        /// <summary>
        /// Polygone, specifié quand on utilise l'editeur de poly...
        /// </summary>
        public String PolygonData { get; set; }
        /// <summary>
        /// Décalage du polygone de collision de l'entité virtuelle.
        /// </summary>
        public Vector2 CollisionPolyOffset { get; set; }
        public Vector2 SpriteVisualOffset { get; set; }
        /// <summary>
        /// Points de vie actuel de l'acteur, 0 quand il est mort!
        /// </summary>
        public virtual int Health { get; set; }
        /// <summary>
        /// Si l'acteur est vivant ou non
        /// </summary>
        public virtual bool IsAlive {
            get {
                return Health > 0;
            }
        }
        /// <summary>
        /// Points de vie maximum de l'acteur a un instant T
        /// </summary>
        public virtual int MaxHealth { get; set; }
        /// <summary>
        /// Boolean pour savoir si l'acteur a le droit de sauter
        /// </summary>
        public virtual bool IsOnGround { get; set; }
        /// <summary>
        /// Boolean pour savoir si l'acteur a le droit de double sauter
        /// </summary>
        public virtual bool IsDoubleJumping { get; set; }
        /// <summary>
        /// Permet de tester si l'acteur a le droit de sauter
        /// </summary>
        public virtual bool CanJump { get; set; }
        /// <summary>
        /// Permet de tester si l'acteur a le droit de double sauter
        /// </summary>
        public virtual bool CanDoubleJump { get; set; }
        /// <summary>
        /// Puissance du saut de l'acteur
        /// </summary>
        public virtual float JumpPower { get; set; }
        /// <summary>
        /// Puissance du double
        /// </summary>
        public virtual float DoubleJumpPower { get; set; }
        /// <summary>
        /// Vitesse maximale de l'acteur
        /// </summary>
        public virtual float MaxMoveSpeed { get; set; }
        /// <summary>
        /// Vitesse de la marche de l'acteur
        /// </summary>
        public virtual float WalkSpeed { get; set; }
        /// <summary>
        /// Direction du sprite de l'acteur, pour l'instant inutilisé
        /// </summary>
        public virtual float AimAngle { get; set; }
        /// <summary>
        /// Permet de savoir si l'acteur bouge, mis a jour par la valeur en X de sa velocité
        /// </summary>
        public virtual bool IsMoving { get; set; }
        /// <summary>
        /// Permet de savoir si l'acteur tombe, par la valeur en Y de sa velocité.
        /// </summary>
        public virtual bool IsGoingDown { get; set; }
        /// <summary>
        /// Position Y de l'acteur avant un vol plané
        /// </summary>
        public virtual float VerticalFlyStartPos { get; set; }
        /// <summary>
        /// Vitesse d'ascension pendant le vol plané
        /// </summary>
        public virtual float VerticalFlySpeed { get; set; }
        /// <summary>
        /// Distance avant de s'arrêter d'ascensionner
        /// </summary>
        public virtual float VerticalFlyDistance { get; set; }
        // Proprietes exposées mais pas visible de l'exterieur
        protected virtual Vector2 LastPosition { get; set; }
        /// <summary>
        /// Compteur permettant de savoir si l'acteur vient d'être touché
        /// </summary>
        protected IceCounter HurtCounter { get; set; }
        /// <summary>
        /// Couleur de la teinte d'animation lors d'une perte de Health
        /// </summary>
        protected Color HurtTintColor { get; set; }
        /// <summary>
        /// Boolean permettant de savoir si la vitesse maximum doit contraindre les mouvements du sprite
        /// </summary>
        protected bool LimitMaxSpeed { get; set; }
        /// <summary>
        /// Boolean permettant de savoir si l'acteur peut passer en vol plané ou non
        /// </summary>
        protected bool IsFlying { get; set; }
        /// <summary>
        /// Retourne verticalement le sprite a la mort de l'acteur
        /// </summary>
        public bool FlipOverWhenDead { get; set; }

        /// <summary>
        /// Position initiale de l'acteur
        /// </summary>
        public Vector2 InitialPosition { get; set; }

        /// <summary>
        /// Force d'attaque de l'acteur
        /// </summary>
        public int AttackPower { get; set; }
        /// <summary>
        /// Permet de savoir l'impact de la collision de l'acteur sur un autre spite
        /// </summary>
        public int CollisionPower { get; set; }
        /// <summary>
        /// Permet de savoir si l'acteur peut être blessé
        /// </summary>
        public bool CanBeHurt {            
            get {
                if (!IsAlive || HurtCounter.CurrentValue > 0) {
                    return false;                    
                }

                return true;
            }
        }

        // -----------
        // CONSTRUCTOR
        // -----------

        public ActorComponent(){
            // Dependances
            OwnerEntity = null;
            // Collision
            Mass = 50;
            CollisionEntity = null;
            // Gameplay
            MaxHealth = 10;
            FlipOverWhenDead = true;
            AttackPower = 2;
            CollisionPower = 1;
            // Mouvements
            CanJump = true;
            CanDoubleJump = true;
            IsOnGround = false;
            // Jump impulses scale with Mass so the launch speed stays the same; with mass 50, 450
            // * 50 = 22500. Changing Mass later does not update them.
            DoubleJumpPower = 200 * Mass;
            JumpPower = 450 * Mass;
            MaxMoveSpeed =160;
            WalkSpeed = 20;
            CollisionPolyOffset = new Vector2(0);
            SpriteVisualOffset = Vector2.Zero;
            // Eleven frames of hurt invulnerability; emptied at once so the actor starts out able
            // to be hurt.
            HurtCounter = new IceCounter(11);
            HurtCounter.Empty();
            HurtTintColor = new Color(0, 64, 64);
            _hasSeparatedSinceJump = true;
            _wasCollidingWithGround = false;
            LimitMaxSpeed = true;
            IsReverse = true;
            VerticalFlyDistance = 200;
            VerticalFlySpeed = 200;
            VerticalFlyStartPos = 0;
            // After health reaches zero, death is delayed ninety updates unless landing or an
            // enemy hook calls OnDie earlier.
            _deathTimeoutCounter = new IceCounter(90);
        }

        // -------
        // METHODS
        // -------

        /// <summary>
        /// Méthode d'initialisation par défaut, doit tjs appeler la méthode de base!
        /// </summary>
        public override void OnRegister() {
            // Many later steps read OwnerEntity and CollisionEntity, so this has to run before any
            // subclass setup that uses them.
            Enabled = true;
            // On recupère l'entité composite de l'acteur, c'est a dire son Sprite, son ombre, etc...
            OwnerEntity = Owner as CompositeEntity;
            // Au lancement le sprite de l'acteur démarre avec sa jauge de vie au maximum
            Health = MaxHealth;
            // On instancie alors l'entité virtuelle qui contiendra le 'Geom' de collision
            CollisionEntity = new FarseerEntity();
            // On fixe le point d'appui de l'entité dans les bounds du sprite
            CollisionEntity.Offset = CollisionPolyOffset;
            // S'il y a un polygone serializé, on l'utilise
            if (!string.IsNullOrEmpty(PolygonData))
            {
                // Without polygon data the entity keeps whatever default shape FarseerEntity
                // gives.
                CollisionEntity.InitFromPolygon(Polygon.FromString(PolygonData));
            }

            // Tous les élements suivants remplissent des fonctions physiques.
            // La masse du corps en collision relatif à sa velocité (m*v = force)
            CollisionEntity.Body.Mass = Mass;
            // Moment d'inertie infini: le corps ne tourne pas
            CollisionEntity.Body.MomentOfInertia = float.MaxValue;
            // Le coefficient de rebond, 0 = pas de rebond! on veut juste ralentir le sprite.
            CollisionEntity.Geom.RestitutionCoefficient = 0;
            // Le coefficient de friction (par exemple moins que 1 glisse)
            CollisionEntity.Geom.FrictionCoefficient = 1;
            // Lineaire, c'est le frottement qui va ralenir le sprite, 1 = beaucoup, 0.001f = quasiment rien :-)
            CollisionEntity.Body.LinearDragCoefficient = 0.001f;
            // Repris de la lineaire, idem
            CollisionEntity.Body.RotationalDragCoefficient = 0.001f;

            // Appliquer le filtre de collisions, qui dit quel entité collide avec quele entité puisque tous les elements ne sont pas des sprites
            // certains sont justes des bounding box...
            CollisionEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType);
            // Actors collide only with ground by default; enemies replace this after calling the
            // base.
            CollisionEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Ground);

            // IsFlying is read only here, so it has to be set before registration to have any
            // effect.
            if (IsFlying)
                CollisionEntity.Body.IgnoreGravity = true;
            // On ajoute un evenement sur la collision de cette entité
            CollisionEntity.Geom.OnCollision += OnCollision;
             // Et sur la fin de cette collision, la separation
            CollisionEntity.Geom.OnSeparation += OnSeperation;
            // On stocke dans le Geom la référence à cette instance du composant
            CollisionEntity.Geom.Tag = this;

            // On positionne l'entité dans la scène
            CollisionEntity.Body.Position = Owner.Position - SpriteVisualOffset;
            // On l'active pour qu'elle reçoive les collisions
            CollisionEntity.Body.Enabled = true;
            // On sauvegarde la position d'origine du sprite
            InitialPosition = Owner.Position;

            // Runs last because it uses InitialPosition and the body created above.
            RestoreInitialValues();
        }

        /// <summary>
        /// Methode appellée pour écraser les valeurs d'un autre Iceblock
        /// </summary>
        /// <param name="target"></param>
        public override void CopyValuesTo(object target){
            // target must be an ActorComponent or the first assignment throws. Health and combat
            // values are not copied.
            base.CopyValuesTo(target);

            ActorComponent actor = target as ActorComponent;
            actor.AimAngle = this.AimAngle;
            actor.CanDoubleJump = this.CanDoubleJump;
            actor.CanJump = this.CanJump;
            actor.CollisionPolyOffset = this.CollisionPolyOffset;
            actor.DoubleJumpPower = this.DoubleJumpPower;
            actor.IsDoubleJumping = this.IsDoubleJumping;
            actor.IsOnGround = this.IsOnGround;
            actor.IsReverse = this.IsReverse;
            actor.JumpPower = this.JumpPower;
            actor.Mass = this.Mass;
            actor.MaxMoveSpeed = this.MaxMoveSpeed;
            actor.WalkSpeed = this.WalkSpeed;
        }

        /// <summary>
        /// Appellée en cas "d'événement", pour remettre un sprite dans sa position par défaut, après une mort par exemple
        /// </summary>
        public virtual void RestoreInitialValues() {
            IsReverse = true;
            IsAttacking = false;
            LimitMaxSpeed = true;
            Health = MaxHealth;
            HurtCounter.Empty();
            // Sprite and body are moved together; the body sits at sprite position minus
            // SpriteVisualOffset.
            Owner.Position = InitialPosition;
            Owner.FlipVertical = false;
            _lastFrameColliding = 0;
            _lastPosition = Owner.Position;
            CollisionEntity.Body.Position = Owner.Position - SpriteVisualOffset;
            CollisionEntity.Body.Enabled = true;
            CollisionEntity.Body.LinearVelocity = Vector2.Zero;
            // Forced so the state is reset even when the actor was dead, which ChangeStateTo
            // refuses.
            ForceStateTo(ActorStates.Idle);
        }

        /// <summary>
        /// Methode prédicat permettant de savoir si un sprite est accroupi ou non
        /// </summary>
        /// <returns></returns>
        public bool IsCrouched() {
            return CurrentState == ActorStates.Crouch   
                || CurrentState == ActorStates.CrouchedAttack1
                || CurrentState == ActorStates.CrouchedAttack2
                || CurrentState == ActorStates.CrouchedIdle;
        }

        /// <summary>
        /// Méthode en cas de transition brutale vers un état, Mort par exemple
        /// </summary>
        /// <param name="newState"></param>
        public void ForceStateTo(ActorStates newState) {
            CurrentState = newState;
            PlayAnimation(newState, false);
        }

        public void ChangeStateTo(ActorStates newState) {
            ChangeStateTo(newState, false);
        }

        /// <summary>
        /// Methode en cas de transition stable, par exemple de Idle à walk, ou de crouch à Idle
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="disableSmoothing"></param>
        public virtual void ChangeStateTo(ActorStates newState, bool disableSmoothing) {
            // Death is final for ChangeStateTo; only ForceStateTo (through RestoreInitialValues)
            // leaves it.
            if (CurrentState == ActorStates.Death) {
                return;
            }

            if (CurrentState == newState) {
                return;
            }

            // While attacking with the lock on, requests are dropped, not queued.
            if (IsAttacking && LockStatesWhenAttacking) {
                return;
            }

            switch (newState) {
                // Sorties qui passent par Idle implicitement
                case ActorStates.Idle:
                case ActorStates.CrouchedIdle:
                    // Idle states are queued after the current animation when smoothing; every
                    // other state cuts in at once.
                    PlayAnimation(newState, !disableSmoothing);
                    break;
                // Sorties qui menent vers un état de jeu spécial quelconque
                case ActorStates.Walk:
                case ActorStates.JumpStart:
                case ActorStates.JumpFall:
                case ActorStates.JumpLand:
                case ActorStates.Attack1:
                case ActorStates.Attack2:
                case ActorStates.Attack3:
                case ActorStates.Attack4:
                case ActorStates.CrouchedAttack1:
                case ActorStates.CrouchedAttack2:
                case ActorStates.Crouch:
                case ActorStates.CrouchUp:
                case ActorStates.Death:
                case ActorStates.FlyUp:
                case ActorStates.FlyDown:
                    PlayAnimation(newState, false);
                    break;
                default:
                    PlayAnimation(ActorStates.Idle, !disableSmoothing);
                    break;
            }

            // The state is stored even when the animation falls back to Idle in the default
            // branch, for example Hit.
            CurrentState = newState;
        }

        public override void OnUnRegister () {
            CollisionEntity.Body.Dispose();
            CollisionEntity.Geom.Dispose();    
            base.OnUnRegister();
        }

        public void PlayAnimation(ActorStates state, bool smoothTransition){
			string animName = GetAnimNameFromState(state);
            if (!smoothTransition) {
                OwnerEntity.PlayAnimation(animName);
            }
            else {
                OwnerEntity.EnqueueAnimation(animName);
            }
		}
		
		/// <summary>
		/// Attack4 has no name of its own and plays "Idle".
		/// </summary>
		public string GetAnimNameFromState(ActorStates state){
			switch(state){
				case ActorStates.JumpStart:
					return "JumpStart";
				case ActorStates.JumpFall:
					return "JumpFall";
				case ActorStates.JumpLand:
					return "JumpLand";
				case ActorStates.Walk:
					return "Walk";
				case ActorStates.Crouch:
					return "Crouch";
				case ActorStates.Death:
					return "Death";
				case ActorStates.FlyDown:
					return "FlyDown";
				case ActorStates.FlyUp:
					return "FlyUp";
                case ActorStates.Hit:
                    return "HurtGoingBack";
				case ActorStates.CrouchUp:
				    return "CrouchUp";
				case ActorStates.CrouchedIdle:
				    return "CrouchedIdle";
				case ActorStates.Attack1:
				    return "MustacheWhip";
                case ActorStates.CrouchedAttack1:
                    return "CrouchedMustacheWhip";
                case ActorStates.Attack2:
                    return "HairsAttack";
                case ActorStates.CrouchedAttack2:
                    return "CrouchedHairsAttack";
                case ActorStates.Attack3:
                    return "ArmpitEvasion";
				default: 
					// Idle
					return "Idle";
			}
		}

        public void TeleportToSpawnPosition() {
            Owner.Position = InitialPosition;
            CollisionEntity.Body.Position = Owner.Position - SpriteVisualOffset;
        }

        public override void Update(float elapsedTime) {
            // Positionner le sprite physique et le Sprite visuel
            if (CollisionEntity.Body.Enabled) {
                // The body drives the sprite; while the body is disabled the sprite keeps its last
                // position.
                Owner.Position = CollisionEntity.Body.Position + SpriteVisualOffset;
                _lastPosition = Owner.Position;
            }
            // Si on n'a pas collidé avec le sol depuis la derniere frame, on n'est plus au sol
            if (!_wasCollidingWithGround) {
                _hasSeparatedSinceJump = true;
                IsOnGround = false;
            }

            _wasCollidingWithGround = false;

            // Bornes de la velocité par défaut appliquées a chaque update
            if (LimitMaxSpeed) {
                CollisionEntity.Body.LinearVelocity.X = MathHelper.Clamp(CollisionEntity.Body.LinearVelocity.X, -(MaxMoveSpeed), MaxMoveSpeed);
            }
            // Permet de savoir si on bouge pour switcher entre les états Walk et Idle
            if (CollisionEntity.Body.LinearVelocity.X.IsWithinValue(0, 10) && CurrentState == ActorStates.Walk) {
                if (IsMoving) {
                    IsMoving = false;
                    this.OnStop();
                }
                else {
                    IsMoving = false;
                }
            }
            else {
                IsMoving = true;
            }

            // Permet de savoir si on tombe vers le haut ou si on attérri
            if (!CollisionEntity.Body.IgnoreGravity) {
                // Positive Y velocity means falling; OnJumpGoingDown fires once per
                // rising-to-falling change, and Jump resets the flag.
                if (CollisionEntity.Body.LinearVelocity.Y > 0) {
                    if (!IsGoingDown) {
                        IsGoingDown = true;
                        OnJumpGoingDown();
                    }
                    else {
                        IsGoingDown = true;
                    }
                }
            }
            else {
                if (CurrentState == ActorStates.FlyDown) {
                    // Flight runs along Y with gravity off: down at VerticalFlySpeed until
                    // VerticalFlyDistance below the start point.
                    if (CollisionEntity.Body.Position.Y > VerticalFlyStartPos + VerticalFlyDistance) {
                        ChangeStateTo(ActorStates.Idle);
                        OnFlyDownDone();
                        CollisionEntity.Body.ClearForce();
                        CollisionEntity.Body.LinearVelocity.Y = 0;
                    }
                    else {
                        CollisionEntity.Body.LinearVelocity.Y = VerticalFlySpeed;
                    }
                }
                else if (CurrentState == ActorStates.FlyUp) {
                    if (CollisionEntity.Body.Position.Y < VerticalFlyStartPos - VerticalFlyDistance) {
                        ChangeStateTo(ActorStates.Idle);
                        OnFlyUpDone();
                        CollisionEntity.Body.ClearForce();
                        CollisionEntity.Body.LinearVelocity.Y = 0;
                    }
                    else {
                        // Rising is done at half speed, 100 with the defaults, against 200 going
                        // down.
                        CollisionEntity.Body.LinearVelocity.Y = -(VerticalFlySpeed * 0.5f);
                    }
                }
            }

            // The tint stays on a dead actor because un-tinting is skipped when not alive.
            if (HurtCounter.Decrement() && IsAlive) {
                UnTint();
            }

            // Disabling the body in OnDie stops this countdown, so OnDie runs only once from here.
            if ((!IsAlive) && CollisionEntity.Body.Enabled) {
                if (_deathTimeoutCounter.Decrement()) {
                    OnDie();
                }
            }

            OwnerEntity.FlipHorizontal = IsReverse;
            LastPosition = CollisionEntity.Body.Position;
        }

        protected IceCounter _deathTimeoutCounter;

        public virtual void FlyUp() {
            // Flying works only for bodies that ignore gravity, set from IsFlying at registration.
            if (CollisionEntity.Body.IgnoreGravity) {
                if (CurrentState != ActorStates.FlyUp) { 
                    VerticalFlyStartPos = CollisionEntity.Body.Position.Y;
                    ChangeStateTo(ActorStates.FlyUp);
                }
            }
        }

        public virtual void FlyDown() {
            if (CollisionEntity.Body.IgnoreGravity) {
                if (CurrentState != ActorStates.FlyDown) {
                    VerticalFlyStartPos = CollisionEntity.Body.Position.Y;
                    ChangeStateTo(ActorStates.FlyDown);
                }
            }
        }

        public virtual void OnFlyUpDone() {
            ;
        }

        public virtual void OnFlyDownDone() {
            ;
        }

        public virtual bool Jump(bool checkDoubleJump) {
            if (IsAlive) {
                if (CanJump) {
                    if (IsOnGround) {
                        CollisionEntity.Body.LinearVelocity.Y = 0;
                        // Vertical velocity is zeroed first so every jump reaches the same height
                        // whatever the fall speed.
                        CollisionEntity.Body.ApplyImpulse(new Vector2(0, -JumpPower));
                        _hasSeparatedSinceJump = false;
                        IsGoingDown = false;
                        OnJump();

                        ChangeStateTo(ActorStates.JumpStart);

                        return true;
                    }
                    else if (checkDoubleJump && CanDoubleJump && (!IsDoubleJumping)) {
                        CollisionEntity.Body.LinearVelocity.Y = 0;
                        // The double jump also uses JumpPower; DoubleJumpPower is not read here.
                        CollisionEntity.Body.ApplyImpulse(new Vector2(0, -JumpPower));
                        IsDoubleJumping = true;
                        IsGoingDown = false;

                        return true;
                    }
                }
            }

            return false;
        }

        public virtual void ChangeDirection(bool toRight) {
            IsReverse = !toRight;
        }

        /// <summary>
        /// Appliquer un petit coup de fouet sur la force de l'entité
        /// </summary>
        /// <param name="toRight"></param>
        public virtual void DoWalk(bool toRight){
            var moveVelocity = WalkSpeed;

            if (!toRight){
                moveVelocity = -WalkSpeed;
            }

            // Ici je bloque juste le mouvement si on touche la tile. 
            if ((_lastFrameColliding == 1)
                && toRight
                && (System.Math.Abs(_lastPosition.X - Owner.Position.X) < 2)) {
                return;
            }

            if ((_lastFrameColliding == -1)
                && (!toRight) 
                && (System.Math.Abs(_lastPosition.X - Owner.Position.X) < 2)) {
                return;
            }

            _lastFrameColliding = 0;            
            // Impulse is WalkSpeed * 100, so 2000 with the defaults; the clamp in Update caps the
            // result at MaxMoveSpeed.
            CollisionEntity.Body.ApplyImpulse(new Vector2(moveVelocity * 100, 0));

            if (IsAlive && IsOnGround && (CurrentState != ActorStates.CrouchedIdle) && (CurrentState != ActorStates.JumpStart)) {
                ChangeStateTo(ActorStates.Walk);
            }
        }

        public void Hurt(float damageAngle) {
            this.Hurt(1, damageAngle);
        }

        public void Hurt(int amount, float damageAngle) {
            if (IsAlive) {
                // Clamped to 0..MaxHealth, so a negative amount heals, but never above the
                // maximum.
                Health = IceCream.IceMath.Clamp(Health - amount, 0, this.MaxHealth);

                if (!IsAlive) {
                    IsAttacking = false;
                    // Death restarts the ninety-update countdown that ends in OnDie.
                    _deathTimeoutCounter.Reset();
                }

                this.OnHurt(damageAngle);
            }
        }

        public virtual void OnCrouch() {
            ;
        }

        public virtual void OnCrouchUp() {
            ;
        }

        public virtual void OnFootStep(bool leftFoot) {
        }

        public virtual void Crouch() {
            if (IsAlive && IsOnGround) {
                if (CurrentState != ActorStates.JumpStart &&
                    CurrentState != ActorStates.Crouch &&
                    CurrentState != ActorStates.CrouchedIdle) {
                        ChangeStateTo(ActorStates.Crouch);

                        // ChangeStateTo can refuse, for example while attacking, so OnCrouch runs
                        // only if the state really changed.
                        if (CurrentState == ActorStates.Crouch) {
                            OnCrouch();
                        }
                    }
            }
        }

        public virtual void CrouchUp() {
            // The && binds first: a CrouchedIdle actor stands up even when dead.
            if ((IsAlive && CurrentState == ActorStates.Crouch || CurrentState == ActorStates.CrouchedIdle)) {
                ChangeStateTo(ActorStates.CrouchUp);

                OnCrouchUp();
            }
        }

        public virtual void OnLand() {
            if (IsAlive) {
                ChangeStateTo(ActorStates.JumpLand);
            }
        }

        public virtual void OnStop() {
            if (IsAlive && (CurrentState == ActorStates.Walk)) {
                ChangeStateTo(ActorStates.Idle, true);
            }
        }

        public virtual void OnDie() {
            IsAttacking = false;
            // A disabled body stops the sprite from following physics and ends the death
            // countdown.
            CollisionEntity.Body.Enabled = false;
            
            if (FlipOverWhenDead) {
                Owner.FlipVertical = true;
            }

            ChangeStateTo(ActorStates.Death);
            CollisionEntity.Body.ClearImpulse();
        }

        public virtual void OnHurt(float damageAngle) {
            HurtCounter.Reset();

            Tint();
        }

        public virtual void OnJump() {
            
        }

        public virtual void OnJumpGoingDown() {
            if (IsAlive) {
                ChangeStateTo(ActorStates.JumpFall);
            }
        }

        public virtual void PrimaryAttack() {
            
        }

        public virtual void SecondaryAttack() {
            
        }

        public virtual void ThirdAttack() {

        }

        public virtual void UnTint() {
            foreach (var item in OwnerEntity.SceneItemBank.Values) {
                if (item is Sprite) {
                    var sprite = item as Sprite;

                    if (sprite.Tag != null && sprite.Tag is Color) {
                        sprite.Tint = (Color)sprite.Tag;
                    }

                }
            }
        }

        public virtual void Tint() {
            foreach (var item in OwnerEntity.SceneItemBank.Values) {
                if (item is Sprite) {
                    var sprite = item as Sprite;

                    // The untinted colour is saved in Tag so UnTint can restore it; tinting twice
                    // would save the tinted colour.
                    sprite.Tag = sprite.Tint;

                    // Each channel is darkened by the hurt colour and floored at 0, for example
                    // green 255 - 64 = 191.
                    var color = new Color((byte)IceMath.Clamp(sprite.Tint.R - HurtTintColor.R, 0, 255),
                                            (byte)IceMath.Clamp(sprite.Tint.G - HurtTintColor.G, 0, 255),
                                            (byte)IceMath.Clamp(sprite.Tint.B - HurtTintColor.B, 0, 255));
                    sprite.Tint = color;

                }
            }
        }

        public override bool OnCollision(Geom geom1, Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList) {
            float errorAngle = MathHelper.ToRadians(20.0f);

            for (int i = 0; i < contactList.Count; i++) { 
                // The angle of the contact normal in absolute value: 90 degrees within 20 is
                // ground, about 180 a right wall, about 0 a left wall.
                float angle = System.Math.Abs(MathHelper.WrapAngle((float)System.Math.Atan2(contactList[i].Normal.Y, contactList[i].Normal.X)));
                                
                // GroundUp angle = -PI/2
                if (angle.IsWithinValue(MathHelper.ToRadians(90), errorAngle)) {
                    IsOnGround = true;
                    _wasCollidingWithGround = true;

                    // Landing is handled once per airborne period; the flag is set again in Update
                    // when ground contact is lost.
                    if (_hasSeparatedSinceJump) {
                        _hasSeparatedSinceJump = false;
                        IsDoubleJumping = false; // double jump terminé!
                        // OnLand doit être appelée au moment ou on rencontre le sol après une chute - sinon on tombe plein de fois)
                        if ((geom1.Body.LinearVelocity.Y > (FarseerManager.Instance.PhysicsSimulator.Gravity.Y / 3)) ||                            
                            (CurrentState == ActorStates.JumpFall)) {
                            OnLand();
                        }
                    }
                }
                // Wall right - on normal angle PI ( to the left of player)
                else if (angle.IsWithinValue(MathHelper.ToRadians(180), errorAngle)) {
                    OnCollisionRight();

                    if (CollisionEntity.Body.LinearVelocity.X > 0) {
                       // Records the wall side so DoWalk refuses to push further that way.
                       _lastFrameColliding = 1;
                       CollisionEntity.Body.LinearVelocity.X = 0;
                    }
                }
                // Wall left - on normal angle 0 (to the right of player)
                else if (angle.IsWithinValue(MathHelper.ToRadians(0), errorAngle)) {
                    OnCollisionLeft();

                    if (CollisionEntity.Body.LinearVelocity.X < 0) {
                        _lastFrameColliding = -1;
                        CollisionEntity.Body.LinearVelocity.X = 0;
                    }
                }
            }

            return true;
        }

        // Tres ugly, instances internes de touche mur
        protected virtual void OnCollisionLeft() {
            
        }

        protected virtual void OnCollisionRight() {
            
        }

        #region privates shit

        private bool _hasSeparatedSinceJump;
        private bool _wasCollidingWithGround;

        protected int _lastFrameColliding;
        /// <summary>
        /// Not set in this class.
        /// </summary>
        public bool collisionHappened;
        private Vector2 _lastPosition;

        #endregion

        private void OnSeperation(Geom geom1, Geom geom2) {

        }
    }
}
