/*
 * Steers a unit toward a target one path node at a time, starting one move per step through the
 * unit's movement component. GoTo turns the target point into the first walkable cell that
 * PathUtils.FindFirstWalkableOnLine finds between that point and the unit. Behave plans a path to
 * that cell, using a pathfinder that treats the target unit's own body as passable, trims the
 * path, and then starts a move to the next node whenever no action is running. The path is planned
 * again when the unit is off its path, the next node is taken, or the path runs out. It is also
 * replanned when a node ahead is nearer the target than the path's end. State becomes Complete on
 * arrival or on Interrupt, and Failed when no walkable cell or usable path exists.
 */
using Games.Tdp.Core;
using Games.Tdp.Core.Pathfinders;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;
using Framework.GameCore.Data;
using System;
using System.Linq;

namespace Games.Tdp.Sim.Behaviors
{
    public class MovementBehavior : EntityBehavior {
        public UnitEntity unit { get; private set; }
        public Target target { get; private set; }
        public CellPoint normalizedTargetPoint { get; private set; }

        /// <summary>
        /// _currentPathNode is the index of the node the unit should be standing on; the next move
        /// goes to the node after it.
        /// </summary>
        private CellPath _path;
        private int _currentPathNode = 0;
        private CellPathfinder _pathfinder;

        //----------------------------------------------------------------------
        public MovementBehavior(UnitEntity unit, Target target) : base(unit) {
            this.unit = unit;
            this.target = target;
            // Planning uses the target-excepting check so a path may run into the target unit's
            // own cell. Trimming and step checks use the plain check instead.
            _pathfinder = new CellPathfinder(IsCellBlockedExceptTarget);
            // Set to Complete first; GoTo then changes it to Running, Failed or Complete.
            this.state = TaskState.Complete;

            GoTo(target.point);
        }

        //----------------------------------------------------------------------
        public void GoTo(CellPoint point) {
            if (point == null) {
                throw new Exception();
            }
            normalizedTargetPoint = PathUtils.FindFirstWalkableOnLine(point, unit.body.pos, IsCellBlocked);
            this.state = TaskState.Running;
            if (normalizedTargetPoint == null) {
                this.state = TaskState.Failed;
                return;
            }
            // CellPoint compares by value, so standing on the target cell counts as arrival.
            if (normalizedTargetPoint == unit.body.pos) {
                this.state = TaskState.Complete;
            }
        }

        //----------------------------------------------------------------------
        private bool IsCellBlockedExceptTarget(int x, int z) {
            if (target is UnitTarget) {
                return entity.simulation.board.IsCellBlocked(x, z, ((UnitTarget)target).target.body);
            }
            else {
                return IsCellBlocked(x, z);
            }
        }

        //----------------------------------------------------------------------
        private bool IsCellBlocked(int x, int z) {
            return entity.simulation.board.IsCellBlocked(x, z);
        }

        //----------------------------------------------------------------------
        public override TaskState Behave() {
            if (this.state != TaskState.Running) {
                return this.state;
            }

            // A non-move action, such as a hit, holds the unit in place, and the behavior waits
            // without changing state.
            if (entity.currentAction != null && !(entity.currentAction is MoveAction)) {
                return this.state;
            }

            if (normalizedTargetPoint == null) {
                return this.state;
            }

            if (normalizedTargetPoint == unit.body.pos) {
                this.state = TaskState.Complete;
                return this.state;
            }

            if (_path != null) {
                CellPoint nextPathPointCandidate = _path.GetNode(_currentPathNode + 1);
                // With no move running and no node past the current one, the path is used up
                // without arrival, so it is planned afresh.
                if (entity.currentAction == null && nextPathPointCandidate == null) {
                    _path = null;
                }
                else if (_currentPathNode + 1 < _path.points.Count - 1 && PathUtils.GetDistance(nextPathPointCandidate, target.point) < PathUtils.GetDistance(_path.GetLastNode(), target.point)) {
                    _path = null;
                }
            }

            if (_path == null) {
                // GoTo is run again so a moving unit target gets a fresh end cell.
                GoTo(target.point);
                if (normalizedTargetPoint == null) {
                    return this.state;
                }
                if (normalizedTargetPoint == unit.body.pos) {
                    this.state = TaskState.Complete;
                    return this.state;
                }
                _path = _pathfinder.FindPath(unit.body.pos, normalizedTargetPoint);
                _currentPathNode = 0;
                if (_path == null) {
                    this.state = TaskState.Failed;
                    return this.state;
                }
                // Trimming with the plain check can cut cells off the path. Fewer than two nodes
                // leaves no step to take, which counts as failure.
                PathUtils.TrimPath(_path, IsCellBlocked);
                if (_path.points.Count < 2) {
                    this.state = TaskState.Failed;
                    return this.state;
                }
                // The trimmed end becomes the arrival cell, so standing on it completes the
                // behavior.
                normalizedTargetPoint = _path.points.Last().MakeClone();
                // A move along the old path is cut short first, and this call returns without
                // stepping. The new path is walked on a later call.
                if (entity.currentAction != null && entity.currentAction.state == TaskState.Running) {
                    entity.currentAction.Interrupt();
                    return this.state;
                }
            }

            // Only one move runs at a time, so nothing else happens while the current move runs.
            if (entity.currentAction != null) {
                return this.state;
            }

            CellPoint currentPoint = _path.GetNode(_currentPathNode);
            // A unit pushed off its path (an urgent move, or a move cut short) plans again.
            if (currentPoint != unit.body.pos) {
                _path = null;
                return this.state;
            }
            // The node index moves ahead before the move starts. If the move ends somewhere else,
            // the position check on a later call catches it.
            _currentPathNode++;
            CellPoint moveTarget = _path.GetNode(_currentPathNode);

            // The next node was free when planned. A body there now would break the rule of one
            // body per cell, so the path is planned again.
            if (IsCellBlocked(moveTarget.x, moveTarget.z)) {
                _path = null;
                return this.state;
            }

            unit.movement.DoMove(moveTarget);

            return this.state;
        }

        //----------------------------------------------------------------------
        public void Interrupt() {
            // Only a running move is cut short; other actions, such as attacks, are left alone.
            if (entity.currentAction as MoveAction != null) {
                entity.currentAction.Interrupt();
            }
            this.state = TaskState.Complete;
        }

        //----------------------------------------------------------------------
        public override void Dispose() {
            if (this.isDisposed) {
                return;
            }
            // A behavior disposed in the middle of a walk stops the unit's current move first.
            if (this.state == TaskState.Running) {
                Interrupt();
            }
            if (_pathfinder != null) {
                _pathfinder.Dispose();
                _pathfinder = null;
            }
            this.unit = null;
            this.target = null;
            base.Dispose();
        }
    }
}
