/*
 * Moves an entity cell by cell toward a destination, over a duration set by the number of steps
 * times the movement component's stepDuration. The constructor asks PathUtils.RasterizeLine for a
 * line of cells from the body's position, passing it the board's blocked-cell test. An urgent move
 * instead takes only the start and end cells and has zero duration. Each ProcessTick puts the body
 * on the step that matches the elapsed ticks. If that cell is blocked at that moment, the move is
 * interrupted: duration shrinks to the ticks spent and toPos becomes the body's cell before
 * completing. GetData copies this state into a MoveActionData.
 */
using System.Collections.Generic;
using Games.Tdp.Core;
using Games.Tdp.Data.Actions;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;
using Framework.GameCore.Data;

namespace Games.Tdp.Sim.Actions
{
    public class MoveAction : EntityAction {
        public CellPoint toPos { get; private set; }
        /// <summary>
        /// Cells the body passes through, where index 0 is the start position. _currentStep is the
        /// index of the cell the body was last placed on.
        /// </summary>
        private List<CellPoint> _steps = new List<CellPoint>();
        private int _currentStep = 0;

        private BodyComponent _entityBody;
        private MovementComponent _entityMovement;

        //----------------------------------------------------------------------
        public MoveAction(Entity entity, CellPoint toPos, bool urgent = false) : base (Data.EntityActionType.Move, entity, 0) {
            this.toPos = toPos;

            _entityBody = entity.GetComponent<BodyComponent>(Data.ComponentType.Body);
            _entityMovement = entity.GetComponent<MovementComponent>(Data.ComponentType.Movement);

            if (urgent) {
                _steps = new List<CellPoint>() { _entityBody.pos.MakeClone(), this.toPos.MakeClone() };
                // With zero duration, ProcessTick jumps straight to the last step.
                this.duration = 0;
            }
            else {
                _steps = PathUtils.RasterizeLine(_entityBody.pos, this.toPos, entity.simulation.board.IsCellBlocked);
                // The first entry is the start cell, so there is one step fewer than entries. With
                // 4 cells and stepDuration 5 the action lasts 3 * 5 = 15 ticks, and step 3 lands
                // at tick start + 14, where (14 + 1) / 5 = 3.
                int stepCount = _steps.Count - 1;
                this.duration = stepCount * _entityMovement.stepDuration;
            }
        }

        //----------------------------------------------------------------------
        public override ActionData GetData() {
            return new MoveActionData() {
                id = this.id,
                type = this.type,
                entityId = this.entity.id,
                state = this.state,
                startTick = this.startTick,
                duration = this.duration,
                toPos = this.toPos.MakeClone()
            };
        }

        //----------------------------------------------------------------------
        public override void ProcessTick() {
            if (this.state != TaskState.Running) {
                return;
            }

            // The step index is derived from elapsed ticks rather than counted per call, so a
            // skipped tick still lands on the right cell. Step k is taken on the last tick of its
            // stepDuration, so the last step lands on the tick the action completes; an urgent
            // (zero-duration) move takes its step at once.
            int passedSteps = this.duration == 0 ? _steps.Count - 1 : (this.entity.simulation.time.tick - this.startTick + 1) / _entityMovement.stepDuration;
            // The index only moves forward. The upper bound keeps it inside _steps once ticks run
            // past the last step.
            if (_currentStep < passedSteps && passedSteps < _steps.Count) {
                _currentStep = passedSteps;

                // The cell is checked at the moment of stepping, because another body may have
                // entered it since the line was built. On a blocked cell the body stays where it
                // is and the move ends early.
                if (this.entity.simulation.board.IsCellBlocked(_steps[_currentStep])) {
                    Interrupt();
                }
                else {
                    _entityBody.SetPos(_steps[_currentStep]);
                }
            }

            // This runs after the body is placed, so whatever the base does on this tick sees the
            // new position.
            base.ProcessTick();
        }

        //----------------------------------------------------------------------
        protected override void Complete() {
            // The call is ignored unless the action is running, so a move already finished by
            // Interrupt is not completed a second time.
            if (this.state != TaskState.Running) {
                return;
            }
            base.Complete();
        }

        //----------------------------------------------------------------------
        public override void Interrupt() {
            if (this.state != TaskState.Running) {
                return;
            }
            // Duration becomes the ticks actually spent, so the reported data matches the
            // shortened move.
            this.duration = this.entity.simulation.time.tick - this.startTick;
            // toPos is rewritten to the cell the body stands on, so GetData reports where the move
            // really ended.
            toPos = _entityBody.pos.MakeClone();
            Complete();
        }

        //----------------------------------------------------------------------
        public override void Dispose() {
            if (this.isDisposed) {
                return;
            }
            base.Dispose();
            // The component references are dropped and the step list is emptied after the base
            // disposal.
            _entityMovement = null;
            _entityBody = null;
            _steps.Clear();
        }
    }
}
