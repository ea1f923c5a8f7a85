using System.Collections.Generic;
using System.Linq;

namespace MovieMaker.Models.PropertyEffects
{
    /// <summary>
    /// A marker point of an orientation state. Points are equal when name and position are.
    /// </summary>
    public class MyPoint
    {
        public MyPoint(int x, int y, string name)
        {
            X = x;
            Y = y;
            Name = name;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as MyPoint;
            return other != null && other.X == X && other.Y == Y && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y ^ (Name == null ? 0 : Name.GetHashCode());
        }
    }

    /// <summary>
    /// Filters that turn the original orientation into a state: rotate anticlockwise by Angle
    /// (0, 90, 180, 270), then mirror left-right when FlipH is 1 and top-bottom when FlipV is 1.
    /// </summary>
    public class OperationCmd
    {
        public int Angle { get; set; }

        public int FlipH { get; set; }

        public int FlipV { get; set; }
    }

    /// <summary>
    /// Orientation of a clip as the position of a marker point that no rotation or mirror maps
    /// onto itself, so each of the eight orientations has its own state. The operations change a
    /// state in place; Match finds the filters that produce it.
    /// </summary>
    public static class RotateFlipStateManager
    {
        /// <summary>A new state of the unrotated, unmirrored media.</summary>
        public static List<MyPoint> GetOrgState()
        {
            return new List<MyPoint> { new MyPoint(1, 2, "P") };
        }

        /// <summary>Mirrors the picture top-bottom.</summary>
        public static void AddFlipV(List<MyPoint> state)
        {
            state.ForEach(p => p.Y = -p.Y);
        }

        /// <summary>Takes the top-bottom mirror off again (a mirror undoes itself).</summary>
        public static void SubFlipV(List<MyPoint> state)
        {
            AddFlipV(state);
        }

        /// <summary>Mirrors the picture left-right.</summary>
        public static void AddFlipH(List<MyPoint> state)
        {
            state.ForEach(p => p.X = -p.X);
        }

        /// <summary>Takes the left-right mirror off again.</summary>
        public static void SubFlipH(List<MyPoint> state)
        {
            AddFlipH(state);
        }

        /// <summary>Rotates the state anticlockwise by angle (a multiple of 90) around center.</summary>
        public static void RotateUnWishClock(MyPoint center, int angle, List<MyPoint> state)
        {
            int turns = ((angle / 90) % 4 + 4) % 4;
            foreach (var p in state)
            {
                for (int i = 0; i < turns; i++)
                {
                    int dx = p.X - center.X;
                    int dy = p.Y - center.Y;
                    p.X = center.X - dy;
                    p.Y = center.Y + dx;
                }
            }
        }

        /// <summary>
        /// Every operation that turns the original state into the given one, fewest filters first
        /// (an orientation has two, as a 180° turn equals both mirrors): a mirror alone comes before
        /// a turn with the other mirror, and a 180° turn before both mirrors.
        /// </summary>
        public static List<OperationCmd> Match(List<MyPoint> state)
        {
            var matches = new List<OperationCmd>();
            foreach (var flips in new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 } })
            {
                for (int angle = 0; angle < 360; angle += 90)
                {
                    var candidate = GetOrgState();
                    RotateUnWishClock(new MyPoint(0, 0, "C"), angle, candidate);
                    if (flips[0] == 1)
                    {
                        AddFlipH(candidate);
                    }
                    if (flips[1] == 1)
                    {
                        AddFlipV(candidate);
                    }
                    if (candidate.SequenceEqual(state))
                    {
                        matches.Add(new OperationCmd { Angle = angle, FlipH = flips[0], FlipV = flips[1] });
                    }
                }
            }
            return matches.OrderBy(m => (m.Angle == 0 ? 0 : 1) + m.FlipH + m.FlipV).ToList();
        }
    }
}
