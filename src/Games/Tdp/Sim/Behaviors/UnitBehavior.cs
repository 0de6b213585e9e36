/*
 * Runs a unit's decision cycle on each call in three stages: choose a target, move into reach,
 * then attack. Each stage returns Complete to hand control to the next stage; any other result
 * ends the call and becomes the behavior's state. Target searches are limited to one every three
 * ticks, and a failed movement delays the next MovementBehavior by ten ticks; both are tracked
 * with tick counters on this object. Enemy units in sight win over lane checkpoints. A target is
 * replaced only when IsSame says the new one differs, and then the movement built for the old
 * target is disposed. A unit at zero hitpoints fails, and one without hit data stays Running and
 * does nothing.
 */
using Games.Tdp.Core;
using Framework.GameCore.Data;
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;
using System.Linq;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Data;

namespace Games.Tdp.Sim.Behaviors
{
    public class UnitBehavior : EntityBehavior {
        public UnitEntity unit { get; private set; }
        public Target target { get; private set; }

        /// <summary>
        /// Tick of the last completed target search. It starts at 0, so ticks 0 to 2 never search
        /// and the first search happens at tick 3.
        /// </summary>
        private int _lastTargetSearchTime = 0;
        /// <summary>
        /// Tick of the last failed movement; no new MovementBehavior is built until 10 ticks after
        /// it.
        /// </summary>
        private int _lastMovementFailTime = 0;

        /// <summary>
        /// Exists only while walking toward the current target. It is disposed when the target
        /// changes or is reached, and when movement ends.
        /// </summary>
        private MovementBehavior _movementBehavior;

        //----------------------------------------------------------------------
        public UnitBehavior(UnitEntity entity) : base (entity) {
            unit = entity;
        }

        //----------------------------------------------------------------------
        public override TaskState Behave() {
            if (unit.health.hitpoints <= 0) {
                this.state = TaskState.Failed;
                return this.state;
            }
            this.state = TaskState.Running;
            // A unit whose template has no hit data never looks for targets and stays Running.
            if (unit.template.hit == null) {
                return this.state;
            }
            this.state = CheckTarget();
            if (this.state != TaskState.Complete) {
                return this.state;
            }
            this.state = MoveToTarget();
            if (this.state != TaskState.Complete) {
                return this.state;
            }
            this.state = AttackTarget();
            return this.state;
        }

        //----------------------------------------------------------------------
        private TaskState CheckTarget() {
            // A dead or disposed unit target is dropped, together with its movement, before
            // anything else happens.
            if (target != null && target.IsInvalid()) {
                DestroyMovementBehavior();
                target = null;
            }

            // A locked target is kept without searching until it becomes invalid; AttackTarget
            // sets the lock when it deals a hit.
            if (target != null && target.isTargetLocked) {
                return TaskState.Complete;
            }

            // Between searches the current target is reused. After a search at tick 10, ticks 11
            // and 12 reuse it and tick 13 searches again; with no target, these ticks fail.
            if (entity.simulation.time.tick < (_lastTargetSearchTime + 3)) {
                return target != null ? TaskState.Complete : TaskState.Failed;
            }
            
            // A non-move action postpones the search without updating the search time, so the
            // search is retried on the next call.
            if (entity.currentAction != null && !(entity.currentAction is MoveAction)) {
                return TaskState.Failed;
            }

            Target newTarget = FindTarget();

            // newTarget is never null, because FindCheckpointTarget returns a new target whenever
            // no enemy is found. Finding the same enemy or checkpoint again keeps the running
            // movement.
            if (!newTarget.IsSame(target)) {
                DestroyMovementBehavior();
                target = newTarget;
            }

            _lastTargetSearchTime = entity.simulation.time.tick;
            return TaskState.Complete;
        }

        //----------------------------------------------------------------------
        private Target FindTarget() {
            Target target = FindUnitTarget();
            if (target == null) {
                target = FindCheckpointTarget();
            }
            return target;
        }

        //----------------------------------------------------------------------
        private Target FindUnitTarget() {
            EntityManager entityManager = entity.simulation.entityManager;

            // Ground hitters skip flying units, while other hit types consider every unit type. In
            // both cases the nearest undisposed enemy within sightRange is chosen, and hitRange
            // becomes the target's reach.
            if (unit.template.hit.hitType == HitType.Ground) {
                UnitEntity enemy = entityManager.units.Values.Where(
                    e => !e.isDisposed && e.playerId != entity.playerId && e.template.unitType != UnitType.Flying && EntityUtils.GetDistance(entity, e) <= unit.template.sightRange
                ).OrderBy(e => EntityUtils.GetDistance(entity, e)).FirstOrDefault();
                if (enemy != null) {
                    return new UnitTarget(enemy, unit.template.hitRange);
                }
            }
            else {
                UnitEntity enemy = entityManager.units.Values.Where(
                    e => !e.isDisposed && e.playerId != entity.playerId && EntityUtils.GetDistance(entity, e) <= unit.template.sightRange
                ).OrderBy(e => EntityUtils.GetDistance(entity, e)).FirstOrDefault();
                if (enemy != null) {
                    return new UnitTarget(enemy, unit.template.hitRange);
                }
            }

            return null;
        }

        //----------------------------------------------------------------------
        private Target FindCheckpointTarget() {
            // With no enemy in sight, the unit heads for a lane checkpoint ahead of it. Player 1
            // advances toward higher z, and the other player toward lower z.
            var points = unit.simulation.board.checkpoints[unit.playerId];
            CellPoint unitPos = unit.body.pos;
            // halfSize widens the passing margin by about half the body: a size-1 body gives 1,
            // and a size-2 body gives 1.5.
            float halfSize = (unit.body.size + 1) * 0.5f;

            if (unit.playerId == MagicNumbers.leftPlayerId) {
                // Once the unit's z is within radius plus halfSize of the first checkpoint, or
                // past it, the first checkpoint is the target. With a margin of 3 and points[0].z
                // at 40, any z of 37 or more picks it.
                if ((points[0].z - (MagicNumbers.checkpointRadius + halfSize)) <= unitPos.z) {
                    return new CheckpointTarget(points[0].MakeClone(), MagicNumbers.checkpointRadius);
                }
                // Otherwise only checkpoints more than the margin ahead in z are kept, and the
                // nearest of them by PathUtils distance wins. Those within the margin count as
                // passed.
                points = points.Where(c => c.z - (MagicNumbers.checkpointRadius + halfSize) > unitPos.z).ToList();
                var closestCheckpoint = points[0];
                var minDistance = PathUtils.GetDistance(unitPos, closestCheckpoint);
                foreach (var point in points) {
                    var distance = PathUtils.GetDistance(unitPos, point);
                    if (closestCheckpoint == null || (minDistance > distance)) {
                        closestCheckpoint = point;
                        minDistance = distance;
                    }
                }
                // A clone is handed over so the target does not share the board's checkpoint
                // objects.
                return new CheckpointTarget(closestCheckpoint.MakeClone(), MagicNumbers.checkpointRadius);
            }
            else {
                // Mirror of the branch above for the player moving toward lower z: the margin is
                // added and the comparisons are reversed.
                if ((points[0].z + (MagicNumbers.checkpointRadius + halfSize)) >= unitPos.z) {
                    return new CheckpointTarget(points[0].MakeClone(), MagicNumbers.checkpointRadius);
                }
                points = points.Where(c => c.z + (MagicNumbers.checkpointRadius + halfSize) < unitPos.z).ToList();
                var closestCheckpoint = points[0];
                var minDistance = PathUtils.GetDistance(unitPos, closestCheckpoint);
                foreach (var point in points) {
                    var distance = PathUtils.GetDistance(unitPos, point);
                    if (closestCheckpoint == null || (minDistance > distance)) {
                        closestCheckpoint = point;
                        minDistance = distance;
                    }
                }
                return new CheckpointTarget(closestCheckpoint.MakeClone(), MagicNumbers.checkpointRadius);
            }
        }

        //----------------------------------------------------------------------
        private TaskState MoveToTarget() {
            // Reaching the target ends movement at once and lets AttackTarget run in the same
            // call.
            if (target.IsReached(unit)) {
                DestroyMovementBehavior();
                return TaskState.Complete;
            }

            // A zero step duration is treated as immobile, so the unit waits for something to come
            // within reach.
            if (unit.template.moveStepDuration == 0) {
                return TaskState.Failed;
            }

            if (_movementBehavior == null) {
                // A failure at tick 50 blocks a new movement through tick 59; one is built again
                // at tick 60.
                if (entity.simulation.time.tick < (_lastMovementFailTime + 10)) {
                    return TaskState.Failed;
                }
                _movementBehavior = new MovementBehavior(unit, target);
            }

            _movementBehavior.Behave();

            // Complete and Failed both dispose the movement. Returning its final state lets
            // Complete flow on to AttackTarget in the same call.
            if (_movementBehavior.state != TaskState.Running) {
                TaskState movementState = _movementBehavior.state;
                if (_movementBehavior.state == TaskState.Failed) {
                    _lastMovementFailTime = entity.simulation.time.tick;
                }
                DestroyMovementBehavior();
                return movementState;
            }

            return TaskState.Running;
        }

        //----------------------------------------------------------------------
        private TaskState AttackTarget() {
            // Waits while any action, such as a move or an earlier hit, is still running.
            if (entity.currentAction != null) {
                return TaskState.Failed;
            }
            if (unit.attack.cooldown > 0) {
                return TaskState.Running;
            }
            UnitTarget unitTarget = target as UnitTarget;
            // A checkpoint target cannot be attacked; the unit stays idle until a later search
            // finds an enemy.
            if (unitTarget == null) {
                return TaskState.Failed;
            }

            // Locking keeps CheckTarget from switching away after the first hit, until this target
            // becomes invalid.
            target.isTargetLocked = true;
            unit.attack.DoHit(unitTarget.target);

            return TaskState.Running;
        }

        //----------------------------------------------------------------------
        private void DestroyMovementBehavior() {
            if (_movementBehavior != null) {
                _movementBehavior.Dispose();
                _movementBehavior = null;
            }
        }
        
        //----------------------------------------------------------------------
        public override void Dispose() {
            if (isDisposed) {
                return;
            }
            // The movement is disposed first, while its unit and target references are still set,
            // so a running move can be interrupted.
            DestroyMovementBehavior();
            unit = null;
            target = null;
            base.Dispose();
        }
    }
}
