/*
 * Short-lived beam stretched between two world points, drawn as one textured mesh that may flicker
 * between materials and fade out. Its tuning and a material list filled on first use come from the
 * def's DefModExtension_KurinTeslaArc, shared by every arc of that def. SetupArc must store the
 * endpoints before the first draw, because MeshSetup computes the transform and mesh once and
 * caches them. Tick counts lifetime and destroys the arc once the duration has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;

namespace KurinDeluxeEdition.KurinArmory.TeslaRifle
{
    public class KurinTeslaArc : Thing
    {
        private DefModExtension_KurinTeslaArc kurinTeslaArcModExtension
        {
            get
            {
                return def.GetModExtension<DefModExtension_KurinTeslaArc>();
            }
        }

        public string texPath
        {
            get
            {
                return kurinTeslaArcModExtension.texPath;
            }
        }


        public List<Material> materials
        {
            get
            {
                return kurinTeslaArcModExtension.materials;
            }
        }

        public Material arcMaterial;
        public Mesh arcMesh;
        public Vector3 arcOrigin;
        public Vector3 arcDestination;
        public Quaternion arcRotation;
        public Matrix4x4 drawingMatrix;
        public float arcOffset;

        /// <summary>
        /// With duration 30 and strength 2, t = 15 gives (1 - 0.5)^2 = 0.25 and sin(0.25 * pi) ≈
        /// 0.71. Opacity is 0 at spawn and at t == duration.
        /// </summary>
        public float Opacity
        {
            get
            {
                return (float)Math.Sin(Math.Pow(1.0 - (1.0 * this.arcTick / kurinTeslaArcModExtension.duration), kurinTeslaArcModExtension.strength) * Math.PI);
            }
        }

        private int arcTick;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            this.arcTick = 0;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saved under the key "ticks" rather than the field name, so changing the key stops
            // existing saves from restoring it.
            Scribe_Values.Look<int>(ref this.arcTick, "ticks", 0, false);
            Scribe_Values.Look<float>(ref this.arcOffset, "arcOffset", 0f, false);
            Scribe_Values.Look<Vector3>(ref this.arcOrigin, "arcOrigin", default(Vector3), false);
            Scribe_Values.Look<Vector3>(ref this.arcDestination, "arcDestination", default(Vector3), false);
        }

        public override void Tick()
        {
            // Because of the post-increment, with duration 20 the call that sees 21 destroys the
            // arc.
            if (this.kurinTeslaArcModExtension == null || this.arcTick++ > this.kurinTeslaArcModExtension.duration)
            {
                this.Destroy(DestroyMode.Vanish);
            }
        }

        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            MeshSetup();
            float opacity = Opacity;

            // Flicker materials are re-picked only on game ticks divisible by flickerDuration, and
            // only while unpaused.
            if (def.graphicData.graphicClass == typeof(Graphic_Flicker) && !Find.TickManager.Paused && Find.TickManager.TicksGame % kurinTeslaArcModExtension.flickerDuration == 0)
            {
                arcMaterial = GetMaterial(Rand.Range(0, kurinTeslaArcModExtension.materials.Count)) ?? def.graphicData.Graphic.MatSingle;
            }
            // Fading draws a pooled copy of the material at the current Opacity.
            if (kurinTeslaArcModExtension.fading == true)
            {
                Graphics.DrawMesh(arcMesh, drawingMatrix, FadedMaterialPool.FadedVersionOf(arcMaterial, opacity), 0);
            }
            else
            {
                Graphics.DrawMesh(arcMesh, drawingMatrix, arcMaterial, 0);
            }
        }

        /// <summary>
        /// Must run before the first draw. offset is later subtracted from the texture aspect ratio
        /// when the gaps are sized.
        /// </summary>
        public void SetupArc(Thing launcher, Vector3 origin, Vector3 destination, float offset)
        {
            this.arcOrigin = origin;
            this.arcDestination = destination;
            this.arcOffset = offset;
        }

        public void MeshSetup()
        {
            // A null mesh acts as the built-once flag; the mesh is not saved, so it is rebuilt
            // after loading.
            if (arcMesh == null)
            {
                arcMaterial = def.graphicData.Graphic.MatSingle;
                if (def.graphicData.graphicClass == typeof(Graphic_Random))
                {
                    arcMaterial = GetMaterial(Rand.Range(0, kurinTeslaArcModExtension.materials.Count)) ?? def.graphicData.Graphic.MatSingle;
                }

                float width = kurinTeslaArcModExtension.width;
                Vector3 pointA = this.arcOrigin;
                Vector3 pointB = this.arcDestination;
                // Local z points from origin to destination and is scaled to their distance, x to
                // width, all times size, with the mesh centered at the midpoint.
                Quaternion rotation = Quaternion.LookRotation(this.arcDestination - this.arcOrigin);
                float magnitude = (this.arcDestination - this.arcOrigin).magnitude;
                // Texture aspect ratio minus arcOffset: a 256x64 texture with offset 0.5 gives 4 -
                // 0.5 = 3.5.
                float actualGap = arcMaterial.mainTexture.width * 1f / arcMaterial.mainTexture.height - arcOffset;
                Vector3 scale = new Vector3(width, 1f, magnitude) * kurinTeslaArcModExtension.size;
                Vector3 center = (pointA + pointB) / 2;

                drawingMatrix.SetTRS(center, rotation, scale);

                //step 1 check gaps
                float gapEvolved = kurinTeslaArcModExtension.gap < 0f ? actualGap : kurinTeslaArcModExtension.gap;
                // With width 1, actualGap 3.5 and gap 3.5, evolvedWidth = 1 / 3.5 / 2 * 3.5 = 0.5.
                // Arcs up to 1 long then get multiGap 0.5, and an arc 4 long gets 1 / 4 = 0.25.
                float evolvedWidth = width / actualGap / 2f * gapEvolved;
                float multiGap = magnitude <= evolvedWidth * 2f ? 0.5f : evolvedWidth * 2f / magnitude;

                //step 2 mesh setup
                arcMesh = KurinTeslaArc_MeshUtility.Mesh(gapEvolved, multiGap);

                //step 3 material setup
                //do not move it's pre-made due to randoms
            }
        }

        //setting up stuff
        public void GetGraphics()
        {
            // Random and flicker defs load every non-mask texture under texPath, sorted by name;
            // other defs load one material. Results are appended to the def-wide list.
            if (def.graphicData.graphicClass == typeof(Graphic_Random) ||
                def.graphicData.graphicClass == typeof(Graphic_Flicker))
            {
                List<Texture2D> source = ContentFinder<Texture2D>.GetAllInFolder(texPath).Where((Texture2D x) => !x.name.EndsWith(Graphic_Single.MaskSuffix)).OrderBy((Texture2D x) => x.name)
                    .ToList();
                // This only logs. The list stays empty and GetMaterial returns null, which callers
                // replace with the single graphic.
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
        /// Loads on the first call and returns null when nothing loaded. Any out-of-range index
        /// becomes 0.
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
