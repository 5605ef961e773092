using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// A buff or debuff running on a unit; the unit updates it every frame until it is inactive.
    /// </summary>
    public interface IUnitBuff
    {
        void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId);

        void Update();

        void Finish();

        BuffType Type { get; }

        bool IsActive { get; }

        float Value { get; }
    }
}
