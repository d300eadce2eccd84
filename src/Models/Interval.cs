/*
 * A mutable pair of start and end values that defaults to 0 and 0. Nothing keeps start at or below
 * end, and the consistency rules edit these objects in place.
 */
namespace HivModellingTool.Models
{
    public class Interval
    {
        private double _start;
        private double _end;

        public Interval()
        {
            _start = 0;
            _end = 0;
        }

        public Interval(double start, double end)
        {
            _start = start;
            _end = end;
        }

        public double Start { get { return _start; } set { _start = value; } }
        public double End { get { return _end; } set { _end = value; } }
    }
}
