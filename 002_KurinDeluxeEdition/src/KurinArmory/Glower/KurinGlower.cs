/*
 * Draws a short-lived flat textured plane whose material is fixed, picked at random, flickered or
 * stepped in order, and which can fade out. Its settings, and a materials list that GetMaterial
 * loads on first use, live on the def's DefModExtension_KurinGlower, so every glower of one def
 * shares them. SetupGlower must set position and offset before the first DrawAt, because DrawAt
 * builds the mesh and matrix only once. Tick counts the glower's lifetime and destroys it after
 * its duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;

namespace KurinDeluxeEdition.KurinArmory.Glower
{
    public class KurinGlower : ThingWithComps
    {
        private DefModExtension_KurinGlower kurinGlowerModExtension
        {
            get
            {
                return def.GetModExtension<DefModExtension_KurinGlower>();
            }
        }

        public string texPath
        {
            get
            {
                return kurinGlowerModExtension.texPath;
            }
        }


        public List<Material> materials
        {
            get
            {
                return kurinGlowerModExtension.materials;
            }
        }

        public Material glowerMaterial;
        public Mesh glowerMesh;
        public Vector3 glowerPosition;
        public Vector3 glowerOffset = Vector3.zero;
        public Vector3 glowerSize = new Vector3(1f, 0f, 1f);
        public Matrix4x4 drawingMatrix;
        public int glowerPhaseTick;
        public int glowerPhaseIndex;

        /// <summary>
        /// Computes sin(pi * (1 - t/duration)^strength), which is 0 at spawn and at t == duration
        /// and peaks in between; with duration 60 and strength 1, t = 30 gives sin(0.5 * pi) = 1.
        /// The 1.0 factor forces floating-point division.
        /// </summary>
        public float Opacity
        {
            get
            {
                return (float)Math.Sin(Math.Pow(1.0 - (1.0 * this.glowerTick / kurinGlowerModExtension.duration), kurinGlowerModExtension.strength) * Math.PI);
            }
        }

        private int glowerTick;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            this.glowerTick = 0;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look<int>(ref this.glowerTick, "glowerTick", 0, false);
            Scribe_Values.Look<int>(ref this.glowerPhaseTick, "glowerPhaseTick", 0, false);
            Scribe_Values.Look<int>(ref this.glowerPhaseIndex, "glowerPhaseIndex", 0, false);
            Scribe_Values.Look<Vector3>(ref this.glowerPosition, "glowerPosition", default(Vector3), false);
            Scribe_Values.Look<Vector3>(ref this.glowerOffset, "glowerOffset", default(Vector3), false);
        }

        public override void Tick()
        {
            if (kurinGlowerModExtension.inOrder)
            {
                // In-order mode steps glowerPhaseIndex once every flickerDuration ticks. The index
                // resets only after it exceeds materials.Count, so with 3 materials it runs 0, 1,
                // 2, 3, 0, and GetMaterial turns 3 into index 0.
                this.glowerPhaseTick++;
                if(this.glowerPhaseTick >= kurinGlowerModExtension.flickerDuration)
                {
                    this.glowerPhaseTick = 0;
                    this.glowerPhaseIndex++;
                    if(this.glowerPhaseIndex > kurinGlowerModExtension.materials.Count)
                    {
                        this.glowerPhaseIndex = 0;
                    }
                }
            }

            // The post-increment compares the old value: with duration 60, calls that see 0 to 60
            // pass, and the next call, which sees 61, destroys the glower.
            if (this.kurinGlowerModExtension == null || this.glowerTick++ > this.kurinGlowerModExtension.duration)
            {
                this.Destroy(DestroyMode.Vanish);
            }
        }

        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            MeshSetup();
            float opacity = Opacity;

            // Flicker materials change only on unpaused game ticks divisible by flickerDuration,
            // and frames in between reuse glowerMaterial. The def's single graphic stands in when
            // no materials load.
            if (def.graphicData.graphicClass == typeof(Graphic_Flicker) && !Find.TickManager.Paused && Find.TickManager.TicksGame % kurinGlowerModExtension.flickerDuration == 0)
            {
                if (kurinGlowerModExtension.inOrder)
                {
                    glowerMaterial = GetMaterial(this.glowerPhaseIndex) ?? def.graphicData.Graphic.MatSingle;
                }
                else
                {
                    glowerMaterial = GetMaterial(Rand.Range(0, kurinGlowerModExtension.materials.Count)) ?? def.graphicData.Graphic.MatSingle;
                }
            }
            if (kurinGlowerModExtension.fading == true)
            {
                Graphics.DrawMesh(glowerMesh, drawingMatrix, FadedMaterialPool.FadedVersionOf(glowerMaterial, opacity), 0);
            }
            else
            {
                Graphics.DrawMesh(glowerMesh, drawingMatrix, glowerMaterial, 0);
            }
        }

        public void SetupGlower(Thing launcher, Vector3 pos, Vector3 offset)
        {
            this.glowerPosition = pos;
            this.glowerOffset = offset;
        }

        public void MeshSetup()
        {
            // A null mesh acts as the built-once flag. The mesh is not saved, so material and
            // transform are rebuilt on the first draw after loading.
            if (glowerMesh == null)
            {
                glowerMaterial = def.graphicData.Graphic.MatSingle;
                if (def.graphicData.graphicClass == typeof(Graphic_Random))
                {
                    glowerMaterial = GetMaterial(Rand.Range(0, kurinGlowerModExtension.materials.Count)) ?? def.graphicData.Graphic.MatSingle;
                }

                // The position is rotated by the extension's rotation, and the plane is oriented
                // along the vector from world origin to that point. The offset is added to the
                // translation only, unrotated.
                Vector3 drawPos = this.glowerPosition.RotatedBy(kurinGlowerModExtension.rotation);
                Quaternion quaternion = Quaternion.LookRotation(drawPos);
                // glowerSize has y = 0, so size 2 gives scale (2, 0, 2), a flat plane two cells
                // across.
                Vector3 scale = this.glowerSize * kurinGlowerModExtension.size;

                drawingMatrix.SetTRS(drawPos + this.glowerOffset, quaternion, scale);
                glowerMesh = MeshMakerPlanes.NewPlaneMesh(1f);
            }
        }

        //setting up stuff
        public void GetGraphics()
        {
            // Random and flicker defs load every non-mask texture in the texPath folder, sorted by
            // name so indexes stay stable. Other defs load texPath as one material. Results are
            // appended to the def-wide list.
            if (def.graphicData.graphicClass == typeof(Graphic_Random) ||
                def.graphicData.graphicClass == typeof(Graphic_Flicker))
            {
                List<Texture2D> source = ContentFinder<Texture2D>.GetAllInFolder(texPath).Where((Texture2D x) => !x.name.EndsWith(Graphic_Single.MaskSuffix)).OrderBy((Texture2D x) => x.name)
                    .ToList();
                // This only logs. The loop then adds nothing, the list stays empty, and
                // GetMaterial returns null, which callers replace with the def's single material.
                if (source.NullOrEmpty())
                {
                    Log.Error("Collection cannot init: No textures found at path " + texPath);
                }
                for (int i = 0; i < source.Count; i++)
                {
                    materials.Add(MaterialPool.MatFrom(texPath + "/" + source[i].name, ShaderDatabase.TransparentPostLight));
                }
            }
            else
            {
                materials.Add(MaterialPool.MatFrom(texPath, ShaderDatabase.TransparentPostLight));
            }
        }

        /// <summary>
        /// Loads materials on the first call and returns null when none exist. Any out-of-range
        /// index maps to 0, so index 5 of a 3-item list yields the first material.
        /// </summary>
        public Material GetMaterial(int index)
        {
            if (materials.Count == 0 && texPath != null)
            {
                GetGraphics();
            }
            if (materials.Count == 0)
            {
                return null;
            }
            if (index >= materials.Count || index < 0)
            {
                index = 0;
            }
            return materials[index];
        }
    }

}
