/*
 * A value-type 2D point or vector in doubles, with arithmetic operators and helpers for
 * normalizing, scaling, offsetting, interpolating and rotating. Methods that return a POS2D build
 * a new value and leave this one unchanged, while Normalize, SetXandY and CopyFromSrc change it in
 * place. Rotation converts degrees through MATH.DegreesToRads and uses the standard rotation
 * formula, so a positive angle turns counter-clockwise when y points up and clockwise on a y-down
 * screen. GetRotatedVector reuses RotatePointAboutPoint, and GetAveragePos reuses
 * GetAverageVector.
 */
using System;

namespace GarviVo
{

    /// <summary>
    /// Being a struct, POS2D is copied on assignment and when passed without ref, so a method that
    /// changes such a parameter changes only its own copy.
    /// </summary>
    public struct POS2D
    {
        public double x;
        public double y;

        //---------------------------------------------
        public POS2D(POS2D src)
        {
            x = src.x;
            y = src.y;
        }

        //---------------------------------------------
        public POS2D(int xpos, int ypos)
        {
            x = xpos;
            y = ypos;
        }

        //---------------------------------------------
        public POS2D(double xpos, double ypos)
        {
            x = xpos;
            y = ypos;
        }

        //---------------------------------------------------------------------
        public static POS2D operator +(POS2D pos1, POS2D pos2)
        {
            POS2D sum = new POS2D(pos1.x + pos2.x, pos1.y + pos2.y);

            return sum;
        }

        //---------------------------------------------------------------------
        public static POS2D operator -(POS2D pos1, POS2D pos2)
        {
            POS2D sum = new POS2D(pos1.x - pos2.x, pos1.y - pos2.y);

            return sum;
        }

        //---------------------------------------------------------------------
        public static POS2D operator *(POS2D pos1, double multiple)
        {
            POS2D sum = new POS2D(pos1.x * multiple, pos1.y * multiple);

            return sum;
        }

        //---------------------------------------------------------------------
        public static bool IsEqual(POS2D pos1, POS2D pos2)
        {
            // The comparison is exact on doubles, so 0.1 + 0.2 and 0.3 do not count as equal here.
            if (pos1.x == pos2.x && pos1.y == pos2.y)
                return true;
            else
                return false;
        }

        //---------------------------------------------
        public void SetXandY(int xpos, int ypos)
        {
            x = xpos;
            y = ypos;
        }

        //---------------------------------------------
        public void SetXandY(double xpos, double ypos)
        {
            x = xpos;
            y = ypos;
        }

        //---------------------------------------------
        public void CopyFromSrc(POS2D src)
        {
            x = src.x;
            y = src.y;
        }


        //---------------------------------------------
        public void Normalize()
        {
            // Scales the vector to length 1, so (3, 4) becomes (0.6, 0.8). A zero vector stays (0,
            // 0) instead of being divided by zero.
            double length = Math.Sqrt((x * x) + (y * y));

            if (length == 0)
                return;

            x /= length;
            y /= length;
        }

        //---------------------------------------------
        //Statics
        public static POS2D GetNormalizedPos2D(POS2D srcPos2D)
        {

            // Normalizes a copy, so the caller's value is untouched.
            POS2D copyOfSrc = new POS2D(srcPos2D);
            copyOfSrc.Normalize();

            return copyOfSrc;
        }

        //---------------------------------------------
        //Statics
        public static void GetInBetweenPos(POS2D pos1, POS2D pos2, double proportion, ref POS2D finalPos)
        {

            // A proportion of 0 gives pos1, 1 gives pos2, and 0.25 gives the point a quarter of
            // the way along. Values outside 0 to 1 extrapolate beyond the two points.
            double scale1 = (double)1.0 - proportion;
            double scale2 = proportion;

            finalPos.x = pos1.x * scale1 + pos2.x * scale2;
            finalPos.y = pos1.y * scale1 + pos2.y * scale2;
        }

        //---------------------------------------------
        public POS2D GetScaledPOS2D(double Xscale, double Yscale)
        {

            POS2D newEntry = new POS2D();
            newEntry.x = x * Xscale;
            newEntry.y = y * Yscale;

            return newEntry;
        }

        //---------------------------------------------
        public POS2D GetOffsettedPOS2D(double Xoffset, double Yoffset)
        {

            POS2D newEntry = new POS2D();
            newEntry.x = x + Xoffset;
            newEntry.y = y + Yoffset;

            return newEntry;
        }

        //---------------------------------------------
        //Statics
        public static POS2D RotatePointAboutPoint(POS2D point, POS2D origin, double angleDegrees)
        {
            double angleRads = MATH.DegreesToRads(angleDegrees);

            POS2D newFinalPos = new POS2D();
            // Shifts the point so that origin sits at (0,0), applies the rotation and shifts back.
            // Rotating (1, 0) by 90 degrees about (0, 0) gives about (0, 1), with a tiny rounding
            // error left in x.
            newFinalPos.x = Math.Cos(angleRads) * (point.x - origin.x) - Math.Sin(angleRads) * (point.y - origin.y) + origin.x;
            newFinalPos.y = Math.Sin(angleRads) * (point.x - origin.x) + Math.Cos(angleRads) * (point.y - origin.y) + origin.y;

            return newFinalPos;
        }

        //---------------------------------------------
        public static double GetDiagDistBetweenPoints(POS2D pos1, POS2D pos2)
        {
            double deltaX = Math.Abs(pos1.x - pos2.x);
            double deltaY = Math.Abs(pos1.y - pos2.y);

            // Gives the straight-line distance: 5 between (0,0) and (3,4).
            double diagDist = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));

            return diagDist;
        }

        //---------------------------------------------
        //going from A to B
        //Statics
        public static void GetProportionOfWayFromAtoB(POS2D posA, POS2D posB, double proportion, ref POS2D finalPos)
        {
            // Computes A plus proportion times (B minus A), which equals GetInBetweenPos: A (0,0),
            // B (10,20) and proportion 0.5 give (5,10).
            POS2D vecFromAtoB = new POS2D(posB.x - posA.x, posB.y - posA.y);

            POS2D scaledVecFromAtoB = new POS2D(vecFromAtoB.x * proportion, vecFromAtoB.y * proportion);

            finalPos = new POS2D(posA.x + scaledVecFromAtoB.x, posA.y + scaledVecFromAtoB.y);
        }

        //---------------------------------------------
        //Statics
        public static POS2D GetVectorFromAtoB(POS2D pointA, POS2D pointB)
        {
            POS2D finalVec = new POS2D();
            finalVec.x = pointB.x - pointA.x;
            finalVec.y = pointB.y - pointA.y;

            return finalVec;
        }

        //---------------------------------------------
        public static POS2D GetRotatedVector(POS2D originalVector, double angleDegrees)
        {
            POS2D origin = new POS2D(0.0, 0.0);
            POS2D originalPoint = new POS2D(originalVector);
            POS2D movedOriginalPoint = RotatePointAboutPoint(originalPoint, origin, angleDegrees);

            // Because the origin is (0,0), the vector to the rotated point has the same values as
            // the point itself.
            POS2D newVecor = GetVectorFromAtoB(origin, movedOriginalPoint);

            return newVecor;
        }

        //---------------------------------------------
        public static POS2D GetAverageVector(POS2D vec1, POS2D vec2)
        {
            // Gives the component-wise midpoint. Positions and vectors average the same way, which
            // is why GetAveragePos calls this method.
            POS2D final = new POS2D((vec1.x + vec2.x) / 2.0, (vec1.y + vec2.y) / 2.0);
            return final;
        }

        //---------------------------------------------
        public static POS2D GetAveragePos(POS2D vec1, POS2D vec2)
        {
            return GetAverageVector(vec1, vec2);
        }

        //---------------------------------------------
        public bool IsNan()
        {
            // A NaN in either axis makes this true, for example after 0 divided by 0 or Math.Sqrt
            // of a negative number.
            if (Double.IsNaN(this.x) || Double.IsNaN(this.y))
                return true;

            return false;
        }

    };

}//end of namespace
