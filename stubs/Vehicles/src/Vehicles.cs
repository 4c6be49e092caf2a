// Stand-in for the Vehicles framework, not the real thing: a vehicle is a pawn with role handlers, its own pather and comps.
using System.Collections.Generic;
using System.Linq;
using SmashTools;
using UnityEngine;
using Verse;
using Verse.AI;

namespace Vehicles
{
    /// <summary>A vehicle's def: a thing def with the roles its handlers fill.</summary>
    public partial class VehicleDef : ThingDef
    {
        public List<VehicleRole> roles = new List<VehicleRole>();
    }

    [System.Flags]
    public enum HandlingTypeFlags { None = 0, Movement = 1, Turret = 2 }

    public enum VehicleMovementStatus { Offline, Online }

    public class VehicleRole
    {
        public string key;
        public HandlingTypeFlags HandlingTypes;
        public int SlotsToOperate = 1;
    }

    /// <summary>The pawns filling one role of a vehicle.</summary>
    public class VehicleHandler : IThingHolder
    {
        public VehiclePawn vehicle;
        public VehicleRole role;
        public ThingOwner<Pawn> handlers;
        public VehicleHandler(VehiclePawn vehicle, VehicleRole role) { this.vehicle = vehicle; this.role = role; handlers = new ThingOwner<Pawn>(this); }
        public IThingHolder ParentHolder => vehicle;
        public ThingOwner GetDirectlyHeldThings() => handlers;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
    }

    public class VehiclePathFollower
    {
        public VehiclePawn vehicle;
        public bool Moving;
        public VehiclePathFollower(VehiclePawn vehicle) { this.vehicle = vehicle; }
        public void StopDead() => Moving = false;
    }

    public class RetextureDef : Def { }

    public partial class VehiclePawn : Pawn
    {
        public List<VehicleHandler> handlers = new List<VehicleHandler>();
        public VehiclePathFollower vehiclePather;
        public RetextureDef retexture;

        public VehicleDef VehicleDef => def as VehicleDef;
        public Rot8 FullRotation => new Rot8(Rotation.AsInt);

        /// <summary>A new vehicle gets its job tracker, its draft controller, its pather and one handler per role of its def.</summary>
        public override void PostMake()
        {
            base.PostMake();
            jobs = new Pawn_JobTracker(this);
            drafter = new Pawn_DraftController(this);
            vehiclePather = new VehiclePathFollower(this);
            handlers = (VehicleDef?.roles ?? new List<VehicleRole>()).Select(r => new VehicleHandler(this, r)).ToList();
        }

        public T GetCachedComp<T>() where T : ThingComp => GetComp<T>();
        public void SetRetexture(RetextureDef retexture) => this.retexture = retexture;
    }

    public abstract partial class VehicleComp : ThingComp
    {
        public VehiclePawn Vehicle => parent as VehiclePawn;
    }

    /// <summary>One kind of fleck thrown with its ranges.</summary>
    public class FleckOneShot
    {
        public FleckDef def;
        public FloatRange? size, airTime, speed, rotationRate;
        public FloatRange angle;
        public bool lockFleckX, lockFleckZ;
        public Vector3 originOffset;
        public Vector3Range originOffsetRange;
    }

    public static class LaunchProtocol
    {
        /// <summary>Flecks are drawing only: nothing is drawn.</summary>
        public static void ThrowFleck(FleckDef fleckDef, Vector3 loc, Map map, float size, float? airTime, float? angle, float? speed, float? rotationRate) { }
    }
}
