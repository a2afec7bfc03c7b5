/*
 * Animates and draws text objects letter by letter. The engine keeps a list of TextAnimation
 * objects to draw and a list of modifiers. Each modifier points at one parent text and, on every
 * Update, changes that text's position or the rotation, scale, position offset or colour of all
 * its letters or of one letter. A modifier waits until its Delay counter reaches StartTime,
 * applies its own change, and then lets the base class advance LifeTime. Modifiers with Effect
 * None are snapped to their end value and dropped once LifeTime reaches Duration; the others stay
 * until they are removed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelreRo.Modifyers;

namespace BelreRo
{
    /// <summary>
    /// The caller adds texts and modifiers, calls Update once per frame, and calls Render between
    /// SpriteBatch Begin and End.
    /// </summary>
    public class AnimationEngine
    {
        /// <summary>
        /// Render draws these in insertion order; Add does not check for duplicates, so a text
        /// added twice is drawn twice.
        /// </summary>
        private List<TextAnimation> Text_Animations = new List<TextAnimation>();
        /// <summary>
        /// Update runs these in insertion order; each entry holds its parent text, which Remove and
        /// RemoveMods match against.
        /// </summary>
        private List<BaseModifyer> Modifyers = new List<BaseModifyer>();
        /// <summary>
        /// The shadow is set in the constructor and nothing changes it afterwards.
        /// </summary>
        private bool Shadow;

        public AnimationEngine()
        {
            Shadow = true;
        }

        /// <summary>
        /// Add a text animation to the engine
        /// </summary>
        /// <param name="ani">the text objact to add </param>
        public void Add(TextAnimation ani)
        {
            Text_Animations.Add(ani);
        }

        /// <summary>
        /// Add a modifyer to the engine
        /// </summary>
        public void Add(BaseModifyer Mod)
        {
            Modifyers.Add(Mod);
        }

        /// <summary>
        /// Sets the position of a text object
        /// </summary>
        public void SetPos(TextAnimation ani, Vector2 Pos)
        {
            // The match is by reference and only the first match changes; a text not in the list
            // is left as it is. A movement modifier already built for this text keeps the start
            // position it read at construction.
            for (int a = 0; a < Text_Animations.Count; a++)
            {
                if (Text_Animations[a] == ani)
                {
                    Text_Animations[a]._Pos = Pos;
                    return;
                }
            }
        }

        /// <summary>
        /// Remove a text animation and all mods attcahed to it
        /// </summary>
        public void Remove(TextAnimation ani)
        {
            // Removing inside the for loop shifts the next modifier into the current index, where
            // the loop then passes over it. The outer while repeats full passes until one finds no
            // match; with two adjacent matches, the first pass removes one and the second pass
            // removes the other.
            bool con = true;
            while (con)
            {
                con = false;
                for (int a = 0; a < Modifyers.Count; a++)
                {
                    if (Modifyers[a].Parent == ani)
                    {
                        Modifyers.Remove(Modifyers[a]);
                        con = true;
                    }
                }
            }
            // The text's modifiers are removed first; List.Remove then drops only the first
            // occurrence of the text.
            Text_Animations.Remove(ani);
        }

        /// <summary>
        /// Remove all the mods attached to a text animation
        /// </summary>
        public void RemoveMods(TextAnimation ani)
        {
            // This uses the same repeated-pass removal as Remove, but the text stays in the draw
            // list and keeps the values the modifiers gave it.
            bool con = true;
            while (con)
            {
                con = false;
                for (int a = 0; a < Modifyers.Count; a++)
                {
                    if (Modifyers[a].Parent == ani)
                    {
                        Modifyers.Remove(Modifyers[a]);
                        con = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clear all the modifyers stored in the engine
        /// </summary>
        public void ClearAllMods()
        {
            // Only the modifiers are cleared; the texts keep whatever rotation, scale, colour and
            // position they had reached.
            Modifyers.Clear();
        }

        /// <summary>
        /// Cleat all the text objects 
        /// </summary>
        public void ClearAllAni()
        {
            // Only the texts are cleared; modifiers still in the list keep their parent references
            // and keep changing those texts.
            Text_Animations.Clear();
        }

        /// <summary>
        /// you need to call this once per frame to make the modifyers work
        /// </summary>
        public void Update(float dt)
        {
            // Each modifier updates before its end check, so a modifier can be removed in the same
            // frame it reaches its duration, and the one after it still updates that frame.
            for (int a = 0; a < Modifyers.Count; a++)
            {
                Modifyers[a].Update(dt);
                // Only Effect None modifiers are finished here. Base Update clamps their LifeTime
                // at Duration, so this test is reached; other effects stay in the list.
                if (Modifyers[a].LifeTime >= Modifyers[a].Duration)
                {
                    if (Modifyers[a].Effect == ModifyerEffects.None)// only last once
                    {
                        // Compleate snaps the target to its exact end value before removal, so the
                        // final state does not depend on frame timing.
                        Modifyers[a].Compleate();
                        Modifyers.Remove(Modifyers[a]);
                        // Stepping back keeps the index on the modifier that moved into this slot.
                        a--;
                    }
                }
            }
        }

        /// <summary>
        /// Call this to draw all the text objects stored in the engine
        /// </summary>
        public void Render(ref SpriteBatch sb)
        {
            // Each letter is drawn as its own string so it can have its own rotation, origin,
            // scale and colour; _Text_Animation is indexed by the letter's position in _Text.
            foreach (TextAnimation ani in Text_Animations)
            {
                for (int a = 0; a < ani._Text.Length; a++)
                {
                    if (Shadow)
                    {
                        // The black shadow is drawn 3 pixels right and down, before the letter, so
                        // the letter covers it; it uses the same rotation, origin and scale.
                        sb.DrawString(ani.Font, ani._Text[a].ToString(), ani._Pos + ani._Text_Animation[a]._Pos_Off_Set + new Vector2(3, 3), Color.Black, ani._Text_Animation[a]._Rot, ani._Text_Animation[a].center, ani._Text_Animation[a].Scale, SpriteEffects.None, 0);
                    }
                    // The position is the text position plus the letter's offset, and center is
                    // the origin for both rotation and scale.
                    sb.DrawString(ani.Font, ani._Text[a].ToString(), ani._Pos + ani._Text_Animation[a]._Pos_Off_Set, ani._Text_Animation[a].Colour, ani._Text_Animation[a]._Rot, ani._Text_Animation[a].center, ani._Text_Animation[a].Scale, SpriteEffects.None, 0);
                }
            }
        }
    }
}
namespace BelreRo.Modifyers
{
    /// <summary>
    /// Holds the timing shared by every modifier: Delay counts up to StartTime, then LifeTime runs
    /// according to Effect. Subclasses read LifeTime and Duration to apply their change and then
    /// call this Update; per holds the last phase they computed.
    /// </summary>
    public class BaseModifyer
    {
        public TextAnimation Parent;
        public float LifeTime;
        public ModifyerEffects Effect;
        /// <summary>
        /// The Reverse branch of Update sets and clears this, and subclasses read it to choose the
        /// direction of each step.
        /// </summary>
        public bool IsReversing;
        public float StartTime;
        public float Duration;
        public int _Unit_To_Animate;
        /// <summary>
        /// This counts time before the modifier starts; nothing in this class resets it.
        /// </summary>
        public float Delay;
        public float per;
        public BaseModifyer()
        {
            LifeTime = 0;
        }
        public virtual void Update(float dt)
        {
            // While waiting, only Delay advances, and the call in which Delay reaches StartTime
            // still returns. With StartTime 100 and dt 16, the seventh call takes Delay to 112 and
            // LifeTime first moves on the eighth.
            if (Delay < StartTime)
            {
                Delay += dt;
                return;
            }
            switch (Effect)
            {
                case ModifyerEffects.Reverse:
                    // Reverse bounces LifeTime: past Duration it counts down, and below 0 it
                    // counts up again, overshooting each end by up to one dt before turning.
                    // Engine Update does not finish these; they stay until removed by parent or
                    // cleared.
                    if (LifeTime > Duration)
                    {
                        IsReversing = true;
                    }
                    if (LifeTime < 0)
                    {
                        IsReversing = false;
                    }
                    if (IsReversing)
                    {
                        LifeTime -= dt;
                    }
                    else
                    {
                        LifeTime += dt;
                    }
                    break;
                // With None, LifeTime stops at Duration, where the engine completes the modifier.
                // For example, with Duration 2 and LifeTime 2.1, it becomes 2.
                default:
                    LifeTime += dt;
                    if (Effect == ModifyerEffects.None && LifeTime > Duration)
                    {
                        LifeTime = Duration;
                    }
                    break;
            }
        }
        /// <summary>
        /// The engine calls this only for Effect None when LifeTime reaches Duration; the base does
        /// nothing, and subclasses snap their target to its end value.
        /// </summary>
        public virtual void Compleate()
        {
        }
    }
    /// <summary>
    /// Turns the rotation of all letters toward End_Rotation, or of one letter when a unit index is
    /// given.
    /// </summary>
    public class ModifyerRotation : BaseModifyer
    {
        private float StartRot;
        private float EndRot;
        private float Rot_Speed;
        /// <summary>
        /// StartRot is read from letter 0 at construction, and Rot_Speed is the rotation gap per
        /// unit of Duration; 0 to 1.5 over 3 gives 0.5. Duration must be non-zero, and -1 in
        /// _Unit_To_Animate means all letters.
        /// </summary>
        public ModifyerRotation(TextAnimation BaseAnim, float End_Rotation, float Start_Time, float Life_Time, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartRot = Parent._Text_Animation[0]._Rot;
            EndRot = End_Rotation;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            Rot_Speed = (EndRot - StartRot) / (Duration);
            _Unit_To_Animate = -1;
            Effect = Mod;
        }
        public ModifyerRotation(TextAnimation BaseAnim, float End_Rotation, float Start_Time, float Life_Time, int unit, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartRot = Parent._Text_Animation[0]._Rot;
            EndRot = End_Rotation;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            Rot_Speed = (EndRot - StartRot) / (Duration);
            _Unit_To_Animate = unit;
            Effect = Mod;
        }
        public override void Update(float dt)
        {
            // The checks below read LifeTime before base.Update advances it, so each step uses the
            // phase left by the previous call.
            if (Delay >= StartTime)
            {
                switch (Effect)
                {
                    case ModifyerEffects.Reverse:
                        if (IsReversing)
                        {
                            if (_Unit_To_Animate == -1)
                            {
                                for (int a = 0; a < Parent._Text.Length; a++)
                                {
                                    // per runs from 0 to pi as LifeTime goes from 0 to Duration,
                                    // and sin(per) eases each step: 0 at both ends and 1 in the
                                    // middle. With Duration 2 and LifeTime 1, the step is
                                    // Rot_Speed times the fixed factor. The step is not multiplied
                                    // by dt.
                                    per = ((LifeTime / Duration) * (float)Math.PI);
                                    // While reversing, the same eased step is subtracted, which
                                    // turns the letters back.
                                    Parent._Text_Animation[a]._Rot += -Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                                }
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Rot += -Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        else
                        {
                            if (_Unit_To_Animate == -1)
                            {
                                for (int a = 0; a < Parent._Text.Length; a++)
                                {
                                    per = ((LifeTime / Duration) * (float)Math.PI);
                                    Parent._Text_Animation[a]._Rot += Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                                }
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Rot += Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        break;
                    default:
                        // Other effects stop applying once LifeTime reaches Duration. For None,
                        // LifeTime is clamped there and sin(pi) is about zero, so the last step
                        // adds almost nothing before Compleate sets EndRot.
                        if (LifeTime < Duration || Effect == ModifyerEffects.None)
                        {
                            if (_Unit_To_Animate == -1)
                            {
                                for (int a = 0; a < Parent._Text.Length; a++)
                                {
                                    per = ((LifeTime / Duration) * (float)Math.PI);
                                    Parent._Text_Animation[a]._Rot += Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                                }
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Rot += Rot_Speed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        break;
                }
            }
            base.Update(dt);
        }
        public override void Compleate()
        {
            // This sets every targeted letter to exactly EndRot, replacing whatever total the
            // eased steps added up to.
            if (_Unit_To_Animate == -1)
            {
                for (int a = 0; a < Parent._Text.Length; a++)
                {
                    per = ((LifeTime / Duration) * (float)Math.PI);
                    Parent._Text_Animation[a]._Rot = EndRot;
                }
            }
            else
            {
                per = ((LifeTime / Duration) * (float)Math.PI);
                Parent._Text_Animation[_Unit_To_Animate]._Rot = EndRot;
            }
            base.Compleate();
        }
    }
    /// <summary>
    /// Moves the whole text position, or one letter's offset when a unit index is given, with a
    /// step eased the same way as the rotation step.
    /// </summary>
    public class ModifyerMovement : BaseModifyer
    {
        private Vector2 StartPos;
        private Vector2 EndPos;
        private Vector2 Vel;
        public ModifyerMovement(TextAnimation BaseAnim, Vector2 End_Pos, float Start_Time, float Life_Time, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            EndPos = End_Pos;
            StartPos = BaseAnim._Pos;
            StartTime = Start_Time;
            Duration = Life_Time;
            Effect = Mod;
            _Unit_To_Animate = -1;
            // Vel is the gap from the text position at construction to End_Pos, per unit of
            // Duration; (0,0) to (100,50) over 10 gives (10,5).
            Vel = (EndPos - StartPos) / (Duration);
        }
        public ModifyerMovement(TextAnimation BaseAnim, Vector2 End_Pos, float Start_Time, float Life_Time, int unit, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            EndPos = End_Pos;
            StartPos = BaseAnim._Pos;
            StartTime = Start_Time;
            Duration = Life_Time;
            Effect = Mod;
            _Unit_To_Animate = unit;
            Vel = (EndPos - StartPos) / (Duration);
        }
        public override void Update(float dt)
        {
            if (Delay >= StartTime)
            {
                // With -1 the modifier moves the text's _Pos, which shifts every letter; any other
                // value moves only that letter's offset from _Pos.
                if (_Unit_To_Animate == -1)
                {
                    switch (Effect)
                    {
                        case ModifyerEffects.Reverse:
                            if (IsReversing)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                // While reversing, the same eased step is subtracted, moving the
                                // text back.
                                Parent._Pos += -Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Pos += Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            break;
                        default:
                            // Effects other than Reverse stop moving once LifeTime reaches
                            // Duration.
                            if (LifeTime < Duration)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Pos += Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            break;
                    }
                }
                else
                {
                    switch (Effect)
                    {
                        case ModifyerEffects.Reverse:
                            if (IsReversing)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Pos_Off_Set += -Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Pos_Off_Set += Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            break;
                        default:
                            if (LifeTime < Duration)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate]._Pos_Off_Set += Vel * (float)Math.Sin(per) * 26.132742f;
                            }
                            break;
                    }
                }
            }
            base.Update(dt);
        }
        public override void Compleate()
        {
            if (_Unit_To_Animate == -1)
            {
                per = ((LifeTime / Duration) * (float)Math.PI);
                // This snaps the text position to End_Pos.
                Parent._Pos = EndPos;
            }
            else
            {
                per = ((LifeTime / Duration) * (float)Math.PI);
                // In per-letter mode, End_Pos is written as the letter's offset from _Pos, not as
                // a screen position.
                Parent._Text_Animation[_Unit_To_Animate]._Pos_Off_Set = EndPos;
            }
            base.Compleate();
        }
    }
    /// <summary>
    /// Grows or shrinks the scale of all letters toward End_Scale, or of one letter when a unit
    /// index is given.
    /// </summary>
    public class ModifyerScale : BaseModifyer
    {
        private float StartScale;
        private float EndScale;
        private float ScaleSpeed;

        public ModifyerScale(TextAnimation BaseAnim, float End_Scale, float Start_Time, float Life_Time, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            StartScale = Parent._Text_Animation[0].Scale;
            EndScale = End_Scale;
            // ScaleSpeed is the gap between letter 0's scale at construction and End_Scale, per
            // unit of Duration; 1 to 2 over 4 gives 0.25.
            ScaleSpeed = (EndScale - StartScale) / (Duration);
            _Unit_To_Animate = -1;
            Effect = Mod;
        }
        public ModifyerScale(TextAnimation BaseAnim, float End_Scale, float Start_Time, float Life_Time, int unit, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            StartScale = Parent._Text_Animation[0].Scale;
            EndScale = End_Scale;
            ScaleSpeed = (EndScale - StartScale) / (Duration);
            _Unit_To_Animate = unit;
            Effect = Mod;
        }
        public override void Update(float dt)
        {
            // Here the LifeTime < Duration guard covers every effect. In Reverse mode, nothing
            // changes from the moment LifeTime reaches Duration until it counts back under it.
            if (Delay >= StartTime && LifeTime < Duration)
            {
                switch (Effect)
                {
                    case ModifyerEffects.Reverse:
                        if (IsReversing)
                        {
                            if (_Unit_To_Animate == -1)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                for (int a = 0; a < Parent._Text.Length; a++)
                                {
                                    // While reversing, the same eased step is subtracted from each
                                    // letter's scale.
                                    Parent._Text_Animation[a].Scale -= ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                                }
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate].Scale -= ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        else
                        {
                            if (_Unit_To_Animate == -1)
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                for (int a = 0; a < Parent._Text.Length; a++)
                                {
                                    Parent._Text_Animation[a].Scale += ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                                }
                            }
                            else
                            {
                                per = ((LifeTime / Duration) * (float)Math.PI);
                                Parent._Text_Animation[_Unit_To_Animate].Scale += ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        break;
                    default:
                        if (_Unit_To_Animate == -1)
                        {
                            per = ((LifeTime / Duration) * (float)Math.PI);
                            for (int a = 0; a < Parent._Text.Length; a++)
                            {
                                Parent._Text_Animation[a].Scale += ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                            }
                        }
                        else
                        {
                            per = ((LifeTime / Duration) * (float)Math.PI);
                            Parent._Text_Animation[_Unit_To_Animate].Scale += ScaleSpeed * (float)Math.Sin(per) * 26.132742f;
                        }
                        break;
                }
            }
            base.Update(dt);
        }
        public override void Compleate()
        {
            // This sets every targeted letter to exactly End_Scale.
            if (_Unit_To_Animate == -1)
            {
                per = ((LifeTime / Duration) * (float)Math.PI);
                for (int a = 0; a < Parent._Text.Length; a++)
                {
                    Parent._Text_Animation[a].Scale = EndScale;
                }
            }
            else
            {
                per = ((LifeTime / Duration) * (float)Math.PI);
                Parent._Text_Animation[_Unit_To_Animate].Scale = EndScale;
            }
            base.Compleate();
        }
    }
    /// <summary>
    /// Blends the colour of all letters, or of one letter, from letter 0's colour at construction
    /// to End_Color.
    /// </summary>
    public class ModifyerColor : BaseModifyer
    {
        private Color EndColor;
        private Color StartColor;

        public ModifyerColor(TextAnimation BaseAnim, Color End_Color, float Start_Time, float Life_Time, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            StartColor = Parent._Text_Animation[0].Colour;
            EndColor = End_Color;
            _Unit_To_Animate = -1;
            Effect = Mod;
        }
        public ModifyerColor(TextAnimation BaseAnim, Color End_Color, float Start_Time, float Life_Time, int unit, ModifyerEffects Mod)
        {
            Parent = BaseAnim;
            StartTime = Start_Time;
            Duration = Life_Time;
            LifeTime = 0;
            StartColor = Parent._Text_Animation[0].Colour;
            EndColor = End_Color;
            _Unit_To_Animate = unit;
            Effect = Mod;
        }
        public override void Update(float dt)
        {
            // The colour is set directly from the fraction rather than added to, so each frame's
            // result depends only on LifeTime, unlike the eased modifiers.
            if (Delay >= StartTime && LifeTime <= Duration)
            {
                if (_Unit_To_Animate == -1)
                {
                    // per is the plain fraction LifeTime / Duration; LifeTime 0.5 of Duration 2
                    // gives 0.25, a quarter of the way from StartColor to EndColor. In Reverse
                    // mode LifeTime counts down, so the colour blends back.
                    per = ((LifeTime / Duration));
                    for (int a = 0; a < Parent._Text.Length; a++)
                    {
                        Parent._Text_Animation[a].Colour = Color.Lerp(StartColor, EndColor, per);
                    }
                }
                else
                {
                    per = ((LifeTime / Duration));
                    Parent._Text_Animation[_Unit_To_Animate].Colour = Color.Lerp(StartColor, EndColor, per);
                }
            }

            base.Update(dt);
        }
        public override void Compleate()
        {
            // This sets the targeted letters to exactly End_Color, since the last Lerp used the
            // fraction from the previous call.
            if (_Unit_To_Animate == -1)
            {
                per = ((LifeTime / Duration));
                for (int a = 0; a < Parent._Text.Length; a++)
                {
                    Parent._Text_Animation[a].Colour = EndColor;
                }
            }
            else
            {
                per = ((LifeTime / Duration));
                Parent._Text_Animation[_Unit_To_Animate].Colour = EndColor;
            }
            base.Compleate();
        }
    }
}
