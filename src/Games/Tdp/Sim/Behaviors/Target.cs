/*
 * Describes what a unit is heading for: either an enemy unit, held through a WeakRef so its cell
 * is read from its body on every access, or a fixed checkpoint cell. targetDistance is the reach
 * within which IsReached holds. UnitBehavior passes the attack range for units and the checkpoint
 * radius for checkpoints. isTargetLocked is set by callers. IsSame lets a caller decide whether a
 * newly found target replaces the current one.
 */
using Framework.Common;
using Framework.GameCore.Data;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Behaviors
{
    public abstract class Target {
        public abstract CellPoint point { get; }

        public int targetDistance { get; private set; }

        public bool isTargetLocked { get; set; }
        
        //----------------------------------------------------------------------
        protected Target(int targetDistance) {
            this.targetDistance = targetDistance;
        }

        //----------------------------------------------------------------------
        public virtual bool IsInvalid() {
            return false;
        }

        //----------------------------------------------------------------------
        public abstract bool IsReached(UnitEntity fromEntity);

        //----------------------------------------------------------------------
        public abstract bool IsSame(Target otherTarget);
    }

    //--------------------------------------------------------------------------
    public class UnitTarget : Target {
        public UnitEntity target { get { return _target.Obj; } }

        /// <summary>
        /// The body position is read on every access, so a moving enemy moves the point too. This
        /// dereferences target, so IsInvalid is the check to make before using it.
        /// </summary>
        public override CellPoint point => target.body.pos;

        private WeakRef<UnitEntity> _target;

        //----------------------------------------------------------------------
        public UnitTarget(UnitEntity target, int attackRange) : base(attackRange) {
            this._target.Set(target);
        }

        //----------------------------------------------------------------------
        public override bool IsInvalid() {
            // A unit whose reference is gone or that has been disposed counts as invalid.
            return target == null || target.isDisposed;
        }

        //----------------------------------------------------------------------
        public override bool IsReached(UnitEntity fromEntity) {
            return EntityUtils.GetDistance(fromEntity, target) <= this.targetDistance;
        }

        //----------------------------------------------------------------------
        public override bool IsSame(Target otherTarget) {
            // The is test is false for null, so comparing against no current target reports a
            // change.
            if (!(otherTarget is UnitTarget)) {
                return false;
            }
            UnitTarget otherUnitTarget = (UnitTarget)otherTarget;
            // Compares the referenced units, so two searches that pick the same enemy count as one
            // target and the existing movement is kept.
            return otherUnitTarget.target == target;
        }
    }

    //--------------------------------------------------------------------------
    public class CheckpointTarget : Target {
        public CellPoint target { get; private set; }

        public override CellPoint point => target;

        //----------------------------------------------------------------------
        public CheckpointTarget(CellPoint target, int checkpointRadius) : base(checkpointRadius) {
            this.target = target;
        }

        //----------------------------------------------------------------------
        public override bool IsSame(Target otherTarget) {
            if (!(otherTarget is CheckpointTarget)) {
                return false;
            }
            CheckpointTarget otherCheckpointTarget = (CheckpointTarget)otherTarget;
            // CellPoint compares by value, so two searches for one checkpoint count as the same even
            // though FindCheckpointTarget clones it each time.
            return otherCheckpointTarget.target == this.target;
        }

        //----------------------------------------------------------------------
        public override bool IsReached(UnitEntity fromEntity) {
            // Distance is measured from the unit to the checkpoint cell, with the checkpoint
            // radius as the reach.
            return EntityUtils.GetDistance(fromEntity, target) <= targetDistance;
        }
    }
}
