/*
 * Holds what every guard shares and leaves turns, shots, stuns and skip-turn behaviour to
 * subclasses. Awake fetches the detector and the animator and builds the patrol brain.
 * CalculateVisibleTiles casts rays from a pose to find the sight tiles. The Die methods mark the
 * guard dead and hide any marks. Storing and rewinding turn data saves and restores pose, death,
 * stun count and patrol position together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Entities.Human
{
    /// <summary>
    /// Base of the guards: patrol brain, detector, animator, stun count, sight tiles and deaths.
    /// </summary>
    public abstract class Human_V2 : Entity, IEntity, IEnemy
    {
        /// <summary>
        /// One Idle step by default, and HumanBrain also falls back to Idle when this is null or
        /// empty.
        /// </summary>
        [SerializeField] private Loop[] loops = {Loop.Idle()};

        [Inject] private DiContainer container;
        private EnemyIcons m_icons;

        public HumanBrain brainLoop { get; set; }

        /// <summary>
        /// Made on first use and carried over the guard, so a guard that never shows a mark needs no
        /// EnemyIcons binding.
        /// </summary>
        protected EnemyIcons icons
        {
            get
            {
                // Unity's null check also treats a destroyed icon object as missing, so it is
                // resolved again. Parenting with worldPositionStays false keeps its local offset.
                if (!m_icons)
                {
                    m_icons = container.Resolve<EnemyIcons>();
                    m_icons.transform.SetParent(transform, false);
                }
                return m_icons;
            }
        }

        protected Detector detector { get; private set; }
        protected Animator animator { get; private set; }

        public bool isDead { get; protected set; }
        public bool isStunned => stunCount > 0;
        protected int stunCount { get; set; }

        protected virtual void Awake()
        {
            detector = GetComponent<Detector>();
            animator = GetComponent<Animator>();
            // The brain is only made when none was assigned before Awake, so a brain set from
            // outside is kept.
            brainLoop ??= new HumanBrain(loops);
        }

        public abstract IObservable<Unit> ProcessTurn();

        public abstract Tile[] GetVisibleTiles();

        /// <summary>
        /// Tiles the detector's directions cover from a pose, each ray stopping at a gap, a wall or
        /// the first occupied tile.
        /// </summary>
        protected Tile[] CalculateVisibleTiles(Vector3 position, Vector3 forward)
        {
            var tiles = new List<Tile>();
            foreach (var d in detector.directionsToDetect)
            {
                // Left is -90°, Right is 90° and Backward is 180° about world up, so a guard
                // facing +z looking Right sees toward +x.
                var angle = d.direction == Direction.Left ? -90 : d.direction == Direction.Right ? 90 : d.direction == Direction.Backward ? 180 : 0;
                var direction = Quaternion.AngleAxis(angle, Vector3.up) * forward;
                var from = position;
                for (var i = 1; i <= d.distance; i++)
                {
                    var tile = Tile.GetTileAtPoint(position + direction * i);
                    // Sampling starts one tile out, so the guard's own tile is never included.
                    // Walls are checked between the previous step and this tile.
                    if (tile == null || HasWall(from, tile.position)) break;
                    tiles.Add(tile);
                    // An occupied tile is still seen, but the ray ends there.
                    if (!tile.isEmpty) break;
                    from = tile.position;
                }
            }
            return tiles.Distinct().ToArray();
        }

        public abstract void Stun();

        public abstract void GetShot();

        public abstract bool SkipTurnAnimation();

        protected virtual void Die()
        {
            isDead = true;
            // Reads the field rather than icons, so dying never creates a marks object.
            if (m_icons) m_icons.HideAll();
        }

        public virtual void DieBySuffocated()
        {
            Die();
        }

        public virtual void DieByKnife()
        {
            Die();
        }

        public virtual void DieByZombie(Zombie zombie)
        {
            Die();
        }

        public virtual void DieByFallOnHole()
        {
            Die();
        }

        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            base.OnStoreTurnData(hashtable);
            hashtable["position"] = position;
            hashtable["rotation"] = rotation;
            hashtable["isDead"] = isDead;
            hashtable["stunCount"] = stunCount;
            hashtable["brainIndex"] = brainLoop.index;
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            base.OnRewindTurn(hashtable);
            position = (Vector3) hashtable["position"];
            rotation = (Quaternion) hashtable["rotation"];
            isDead = (bool) hashtable["isDead"];
            stunCount = (int) hashtable["stunCount"];
            brainLoop.index = (int) hashtable["brainIndex"];
            // Set after isDead is restored, so rewinding past a death turns detection back on.
            detector.enabled = !isDead;
        }
    }
}
