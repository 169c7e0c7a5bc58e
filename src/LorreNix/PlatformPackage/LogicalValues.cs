/*
 * Integer counterpart of LogicalModifiers with pitch, roll and heave; here the lower-case
 * properties pass values straight to the fields with no clamping or range rule.
 */
namespace LorreNix.PlatformPackage
{
    [System.Serializable]
    public class LogicalValues
    {
        public int Pitch;
        public int Roll;
        public int Heave;

        public LogicalValues (int pitch, int roll, int heave)
        {
            this.pitch = pitch;
            this.roll = roll;
            this.heave = heave;
        }

        public int pitch
        {
            get => Pitch;
            set => Pitch = value;
        }

        public int roll
        {
            get => Roll;
            set => Roll = value;
        }

        public int heave
        {
            get => Heave;
            set => Heave = value;
        }
    }
}
