/*
 * When a pawn dies, reads the explosion settings from an extension on the pawn's def, detonates at
 * the corpse's position on its map, then removes the corpse.
 */
using Verse;
using RimWorld;
using Verse.AI.Group;

namespace KurinDeluxeEdition.KurinArmory.Ekusupurojon
{
    public class DeathActionWorker_KurinEkusupurojon : DeathActionWorker
    {
        public override RulePackDef DeathRules => RulePackDefOf.Transition_DiedExplosive;
        /// <summary>
        /// Marks the pawn as risky to fight up close, matching the blast it leaves on death.
        /// </summary>
        public override bool DangerousInMelee => true;

        public override void PawnDied(Corpse corpse, Lord prevLord)
        {
            // 爆発処理
            var defModExtension = corpse.InnerPawn.def.GetModExtension<DefModExtension_KurinEkusupurojon>();
            // A pawn whose def has no extension skips the blast but still loses its corpse below.
            if (defModExtension != null)
            {
                // 爆発を起こす
#pragma warning disable CS0618
                GenExplosion.DoExplosion(
                    corpse.Position,         // 引数1：爆発の発生地点
                    corpse.Map,              // 引数2：爆発を発生させるマップ
                    defModExtension.ekusupurojonRadius,// 引数3：爆風の半径
                    defModExtension.damageDef,// 引数4：爆発のダメージ種類
                    corpse.InnerPawn,        // 引数5：爆発の発生元の発動体
                    -1,                      // 引数6：爆発のダメージ量 -1の場合はダメージ種類の基本値
                    -1,                      // 引数7：装甲貫通量 -1の場合はダメージ種類の基本値
                    defModExtension.ekusupurojonSoundDef // 引数8：爆発の音声
                );
#pragma warning restore CS0618
            }

            // 死体破壊処理
            if (corpse != null && !corpse.Destroyed)
            {
                // Runs after the explosion, because the blast uses the corpse's position, its map
                // and its inner pawn as the source.
                corpse.Destroy(DestroyMode.Vanish);
            }
        }
    }
}
