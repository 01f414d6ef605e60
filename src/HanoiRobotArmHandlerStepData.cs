/*
 * Describes and animates a single disk move from one rod to another, driven by a progress value
 * from 0 to 8 that is split into eight one-unit stages. Setup maps the rods to turn indices and
 * disk heights. Each Update on an active step then works out which stage progress falls in and the
 * fraction within it. It reshapes those fractions with the handler's stepCurveData curves and
 * drives the handler's animationControl and grabberControl. It also moves the disk between the
 * rods and the arm head. Setup must run before Update, and progress is supplied from outside
 * through SetProgress.
 */
using UnityEngine;

[System.Serializable]
public class HanoiRobotArmHandlerStepData {
    public string name;
    public bool active;
    public HanoiRobotArmHandlerRod rodFrom;
    public HanoiRobotArmHandlerRod rodTo;
    /// <summary>
    /// Top disk of rodFrom as captured by Setup; it travels from rodFrom to the head and then onto
    /// rodTo.
    /// </summary>
    public HanoiRobotArmHandlerDisk attachedDisk;
    /// <summary>
    /// True while the disk sits on the arm head; it keeps each rod/head transfer to a single run
    /// per stage crossing, whether progress moves forward or backward.
    /// </summary>
    public bool attached;
    public int diskCountFrom;
    public int diskCountTo;

    /// <summary>
    /// Turn indices: 0, 1 and 2 stand for the handler's rodFrom, rodTemp and rodTo, fed to
    /// SetTurnState and lerped between during stages 1 and 5.
    /// </summary>
    public float turnStateOrigin;
    public float turnStateFrom;
    public float turnStateTo;
    /// <summary>
    /// Arm heights at the top of each stack, as (diskCount - 1) / 15; height 1.0 is the raised
    /// travel height.
    /// </summary>
    public float heightStateFrom;
    public float heightStateTo;

    /// <summary>
    /// Whole-move progress; the integer part selects the stage and the fraction is progress within
    /// it.
    /// </summary>
    [Range(0, 8)]
    public float progress;

    /// <summary>
    /// Each flag is set only when its stage actually executes, so jumping progress past a stage
    /// leaves that flag false.
    /// </summary>
    public bool stage1Done;
    public bool stage2Done;
    public bool stage3Done;
    public bool stage4Done;
    public bool stage5Done;
    public bool stage6Done;
    public bool stage7Done;
    public bool stage8Done;

    /// <summary>
    /// Per-stage fractions: stages before the current one are 1, later ones 0, and the current one
    /// holds the within-stage fraction, later reshaped by the curves.
    /// </summary>
    [Range(0, 1)]
    float stage1;

    [Range(0, 1)]
    float stage2;

    [Range(0, 1)]
    float stage3;

    [Range(0, 1)]
    float stage4;

    [Range(0, 1)]
    float stage5;

    [Range(0, 1)]
    float stage6;

    [Range(0, 1)]
    float stage7;

    [Range(0, 1)]
    float stage8;

    /// <summary>
    /// Scratch lower bound of the stage range being tested in UpdateCurrentStage.
    /// </summary>
    float minimumProgress;

    float lastStage;
    /// <summary>
    /// One-based stage number picked by UpdateCurrentStage; -1 after an activation change and 0
    /// when progress lies outside 0–8.
    /// </summary>
    int currentStage;

    float progressDirection;


    /// <summary>
    /// Only stores the value; it takes effect on the next Update.
    /// </summary>
    public virtual void SetProgress(float _progress) {
        progress = _progress;
    }

    /// <summary>
    /// True only when all eight stages have executed at least once since the last activation
    /// change.
    /// </summary>
    public virtual bool IsFinished() {
        if(stage1Done &&  stage2Done  
        && stage3Done  
        && stage4Done  
        && stage5Done  
        && stage6Done  
        && stage7Done  
        && stage8Done  
         ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any change of the active state, on or off, clears the done flags and stage trackers; setting
    /// the same state again leaves them alone.
    /// </summary>
    public virtual void SetStepActive(bool _active) {
        if (_active && !active) {
            stage1Done = false;
            stage2Done = false;
            stage3Done = false;
            stage4Done = false;
            stage5Done = false;
            stage6Done = false;
            stage7Done = false;
            stage8Done = false;

            lastStage = -1;
            currentStage = -1;
        }
        if (active && !_active) {
            stage1Done = false;
            stage2Done = false;
            stage3Done = false;
            stage4Done = false;
            stage5Done = false;
            stage6Done = false;
            stage7Done = false;
            stage8Done = false;

            lastStage = -1;
            currentStage = -1;
        }

        active = _active;
    }

    public virtual bool IsStepActive() {
        return active;
    }

    public virtual void SetReferences(HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo) {
        rodFrom = _rodFrom;
        rodTo = _rodTo;
    }

    /// <summary>
    /// Passes a null origin, so turnStateOrigin keeps its previous value unless one of the
    /// handler's rods is itself null.
    /// </summary>
    public virtual void Setup(HanoiRobotArmHandler handler, HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo) {
        Setup(handler, _rodFrom, _rodTo, null);
    }

    public virtual void Setup(HanoiRobotArmHandler handler, HanoiRobotArmHandlerRod _rodFrom, HanoiRobotArmHandlerRod _rodTo, HanoiRobotArmHandlerRod _rodOrigin) {
        SetReferences(_rodFrom, _rodTo);

        // Each rod is mapped by identity to the handler's rods; a rod matching none leaves the
        // turn index unchanged.
        if (_rodOrigin == handler.rodFrom) {
            turnStateOrigin = 0;
        } else if (_rodOrigin == handler.rodTemp) {
            turnStateOrigin = 1;
        } else if (_rodOrigin == handler.rodTo) {
            turnStateOrigin = 2;
        }

        if (_rodFrom == handler.rodFrom) {
            turnStateFrom = 0;
        } else if (_rodFrom == handler.rodTemp) {
            turnStateFrom = 1;
        } else if (_rodFrom == handler.rodTo) {
            turnStateFrom = 2;
        }

        if (_rodTo == handler.rodFrom) {
            turnStateTo = 0;
        } else if (_rodTo == handler.rodTemp) {
            turnStateTo = 1;
        } else if (_rodTo == handler.rodTo) {
            turnStateTo = 2;
        }

        // The last array entry is the top disk; with an empty rodFrom, attachedDisk keeps whatever
        // it held before.
        if (_rodFrom.disks.Length > 0) {
            attachedDisk = _rodFrom.disks[_rodFrom.disks.Length - 1];
        }
        diskCountFrom = _rodFrom.disks.Length;
        // Example: 3 disks on rodFrom gives (3 - 1) / 15 ≈ 0.133; an empty rod gives Max(0, -1) =
        // 0.
        heightStateFrom = Mathf.Max(0.0f, diskCountFrom - 1) / 15.0f;

        // Counts the moved disk as already placed, so it is lowered onto its final slot; an empty
        // rodTo gives count 1 and height 0.
        diskCountTo = _rodTo.disks.Length + 1;
        heightStateTo = Mathf.Max(0.0f, diskCountTo - 1) / 15.0f;
    }

    /// <summary>
    /// Tests each one-unit range in order, and a later matching block overrides an earlier one.
    /// Example: progress 3.25 only fits [3, 4], giving stage1–3 = 1, stage4 = 0.25 and currentStage
    /// 4. Progress outside 0–8 matches no block, so currentStage stays 0 and the fractions keep
    /// their old values.
    /// </summary>
    public virtual void UpdateCurrentStage(HanoiRobotArmHandler handler) {
        currentStage = 0;

        minimumProgress = 0;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = progress;

            stage2 = 0;
            stage3 = 0;
            stage4 = 0;
            stage5 = 0;
            stage6 = 0;
            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        // Ranges share their ends, so progress 1 matches both blocks and ends as stage 2 with
        // fraction 0; only progress 8 yields a fraction of exactly 1 (stage 8).
        minimumProgress = 1;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = (progress - minimumProgress);

            stage3 = 0;
            stage4 = 0;
            stage5 = 0;
            stage6 = 0;
            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 2;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = (progress - minimumProgress);

            stage4 = 0;
            stage5 = 0;
            stage6 = 0;
            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 3;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = 1;
            stage4 = (progress - minimumProgress);

            stage5 = 0;
            stage6 = 0;
            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 4;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = 1;
            stage4 = 1;
            stage5 = (progress - minimumProgress);

            stage6 = 0;
            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 5;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = 1;
            stage4 = 1;
            stage5 = 1;
            stage6 = (progress - minimumProgress);

            stage7 = 0;
            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 6;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = 1;
            stage4 = 1;
            stage5 = 1;
            stage6 = 1;
            stage7 = (progress - minimumProgress);

            stage8 = 0;

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }

        minimumProgress = 7;

        if (progress >= minimumProgress && progress <= minimumProgress + 1) {
            stage1 = 1;
            stage2 = 1;
            stage3 = 1;
            stage4 = 1;
            stage5 = 1;
            stage6 = 1;
            stage7 = 1;
            stage8 = (progress - minimumProgress);

            currentStage = Mathf.FloorToInt(minimumProgress + 1);
        }
    }

    /// <summary>
    /// Uses each fraction as the curve's time input; a curve that is null or has fewer than two
    /// keys leaves that fraction linear. It must run after UpdateCurrentStage, which rewrites the
    /// raw fractions first.
    /// </summary>
    public virtual void UpdateStageEvaluation(HanoiRobotArmHandler handler) {
        if (handler.stepCurveData.stage1 != null && handler.stepCurveData.stage1.keys.Length > 1) {
            stage1 = handler.stepCurveData.stage1.Evaluate(stage1);

        }
        if (handler.stepCurveData.stage2 != null && handler.stepCurveData.stage2.keys.Length > 1) {
            stage2 = handler.stepCurveData.stage2.Evaluate(stage2);
        }
        if (handler.stepCurveData.stage3 != null && handler.stepCurveData.stage3.keys.Length > 1) {
            stage3 = handler.stepCurveData.stage3.Evaluate(stage3);
        }
        if (handler.stepCurveData.stage4 != null && handler.stepCurveData.stage4.keys.Length > 1) {
            stage4 = handler.stepCurveData.stage4.Evaluate(stage4);
        }
        if (handler.stepCurveData.stage5 != null && handler.stepCurveData.stage5.keys.Length > 1) {
            stage5 = handler.stepCurveData.stage5.Evaluate(stage5);
        }
        if (handler.stepCurveData.stage6 != null && handler.stepCurveData.stage6.keys.Length > 1) {
            stage6 = handler.stepCurveData.stage6.Evaluate(stage6);
        }
        if (handler.stepCurveData.stage7 != null && handler.stepCurveData.stage7.keys.Length > 1) {
            stage7 = handler.stepCurveData.stage7.Evaluate(stage7);
        }
        if (handler.stepCurveData.stage8 != null && handler.stepCurveData.stage8.keys.Length > 1) {
            stage8 = handler.stepCurveData.stage8.Evaluate(stage8);
        }
    }

    /// <summary>
    /// Only the block for currentStage runs. The stages are: turn to the source rod, lower, close
    /// the grabber value from d to 0, lift with the disk, turn to the target, lower, reopen to d,
    /// and lift. The disk transfers use attached, so stepping progress backward undoes them.
    /// </summary>
    public virtual void UpdateStageExecution(HanoiRobotArmHandler handler) {
        // Grabber value while no disk is held; stages 3 and 7 blend between it and 0.
        float d = 0.2f;

        if (handler != null && active) {
            if (currentStage == 1) {
                attached = false;

                handler.animationControl.heightState = 1.0f;
                handler.grabberControl.grabberProgress = d;

                handler.animationControl.SetTurnState(Mathf.Lerp(turnStateOrigin, turnStateFrom, stage1));
                stage1Done = true;
            }
            if (currentStage == 2) {
                attached = false;

                handler.animationControl.heightState = Mathf.Lerp(1, heightStateFrom, stage2);
                handler.grabberControl.grabberProgress = d;

                handler.animationControl.SetTurnState(turnStateFrom);
                stage2Done = true;
            }

            // Reached from stage 4 going backward, so the held disk goes back onto rodFrom.
            if (currentStage == 3) {
                if (attached)
                    handler.AddDisk(attachedDisk, rodFrom);

                attached = false;

                handler.animationControl.heightState = heightStateFrom;
                handler.grabberControl.grabberProgress = Mathf.Lerp(d, 0, stage3);

                handler.animationControl.SetTurnState(turnStateFrom);
                stage3Done = true;
            }
            // Entering from stage 3, the disk leaves rodFrom and is fixed to the head exactly
            // once.
            if (currentStage == 4) {
                if (!attached) {
                    handler.RemoveDisk(attachedDisk, rodFrom);
                    handler.AttachToHead(attachedDisk);
                }

                attached = true;

                handler.animationControl.heightState = Mathf.Lerp(heightStateFrom, 1, stage4);
                handler.grabberControl.grabberProgress = 0;

                handler.animationControl.SetTurnState(turnStateFrom);
                stage4Done = true;
            }
            if (currentStage == 5) {
                attached = true;

                handler.animationControl.heightState = 1.0f;
                handler.grabberControl.grabberProgress = 0;

                handler.animationControl.SetTurnState(Mathf.Lerp(turnStateFrom, turnStateTo, stage5));
                stage5Done = true;
            }

            // Entering backward from stage 7, the disk is taken off rodTo again and put back on
            // the head.
            if (currentStage == 6) {
                if (!attached) {
                    handler.RemoveDisk(attachedDisk, rodTo);
                    handler.AttachToHead(attachedDisk);
                }

                attached = true;

                handler.animationControl.heightState = Mathf.Lerp(1, heightStateTo, stage6);
                handler.grabberControl.grabberProgress = 0;

                handler.animationControl.SetTurnState(turnStateTo);
                stage6Done = true;
            }
            // Entering forward from stage 6, the held disk is placed on rodTo once.
            if (currentStage == 7) {
                if (attached)
                    handler.AddDisk(attachedDisk, rodTo);

                attached = false;

                handler.animationControl.heightState = heightStateTo;
                handler.grabberControl.grabberProgress = Mathf.Lerp(0, d, stage7);

                handler.animationControl.SetTurnState(turnStateTo);
                stage7Done = true;
            }
            if (currentStage == 8) {
                attached = false;

                handler.animationControl.heightState = Mathf.Lerp(heightStateTo, 1.0f, stage8);
                handler.grabberControl.grabberProgress = d;

                handler.animationControl.SetTurnState(turnStateTo);
                stage8Done = true;
            }
        }
    }

    public virtual void SetDirection(float _progressDirection) {
        progressDirection = _progressDirection;
    }

    /// <summary>
    /// Does nothing while inactive. The order is fixed: pick the stage, reshape its fractions, then
    /// apply them, because execution lerps with the evaluated fractions.
    /// </summary>
    public virtual void Update(HanoiRobotArmHandler handler) {
        if (active) {
            // Rebuilds the inspector label as a status string, for example " * 1234____" after
            // four stages; the prefix is always " * " here because the block runs only when
            // active.
            name = "";
            name += (active ? " * " : "[] ");

            name += (stage1Done ? "1" : "_");
            name += (stage2Done ? "2" : "_");
            name += (stage3Done ? "3" : "_");
            name += (stage4Done ? "4" : "_");
            name += (stage5Done ? "5" : "_");
            name += (stage6Done ? "6" : "_");
            name += (stage7Done ? "7" : "_");
            name += (stage8Done ? "8" : "_");

            // Keeps the stage from the previous update before currentStage is recomputed.
            lastStage = currentStage;

            UpdateCurrentStage(handler);
            UpdateStageEvaluation(handler);
            UpdateStageExecution(handler);
        }
    }
}
