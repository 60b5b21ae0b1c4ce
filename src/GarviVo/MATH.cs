/*
 * Static helpers for 2D screen geometry, where y grows downward. Positions are read from POS2D x
 * and y. There are two separate angle systems: VecToAngle and its callers give radians measured
 * from +X, while XYtoAngleDegrees, DegreesAngleToXYspeed and the GetAngle* degree methods measure
 * degrees from +Y toward +X. Callers must not mix results from the two systems without converting.
 * The rest are small clamps, distances, linear interpolation, swaps and a coin flip drawn from the
 * shared Consts.m_rand generator.
 */
using System;
using System.Linq;

namespace GarviVo
{
    public class MATH
    {
        public static double GetAngleFromPosToPos(POS2D pos1, POS2D pos2)
        {
            // Y grows downward on screen, so the angle turns clockwise from +X.
            double Xdist =  pos2.x - pos1.x;
            double Ydist =  pos2.y - pos1.y;
            double angle = VecToAngle(Xdist, Ydist);
            return angle;
        }

        /// <summary>
        /// Returns radians in [0, 2π]; a zero component is nudged to 0.0001 so no division by zero
        /// and no quadrant falls on an axis.
        /// </summary>
        public static double VecToAngle(double Xdist, double Ydist)
        {
            // A vector straight down, (0,5), has X nudged to 0.0001 and lands in the first branch:
            // atan(50000), just under π/2.
            if (Xdist == 0)
                Xdist = 0.0001;
            if (Ydist == 0)
                Ydist = 0.0001;
            
            
            // java x==left, y==down            
            double bAngle = Globals.dNOTSET;
            // Each branch adds its quadrant's start to an arctangent in [0, π/2). So (-1,1) gives
            // π/4 + π/2 = 3π/4, and (1,-1) gives π/4 + 3π/2 = 7π/4, the same values as a standard
            // atan2 shifted into [0, 2π).
            if (Ydist > 0)
            {
                if (Xdist > 0)
                    bAngle = System.Math.Atan(System.Math.Abs(Ydist / Xdist));
                else
                    bAngle = System.Math.Atan(System.Math.Abs(Xdist / Ydist)) + System.Math.PI / 2.0;
            }
            else
            {
                if (Xdist > 0)
                    bAngle = System.Math.Atan(System.Math.Abs(Xdist / Ydist)) + System.Math.PI * 3.0 / 2.0;
                else
                    bAngle = System.Math.Atan(System.Math.Abs(Ydist / Xdist)) + System.Math.PI;
            }
            // The quadrant offsets already give [0, 2π); this only guards rounding.
            KeepAngleInRange(ref bAngle);
            
            return bAngle;
        }

        public static void GetFullPowerKeypressesToMoveAtAngle(double angle, ref int leftRight, ref int upDown)
        {
            // java x==left, y==down
            upDown = (int)(System.Math.Sin(angle) * 100.0);
            // Each component is scaled to the range -100 to 100, and the int cast truncates toward
            // zero: an angle of π/4 gives 70 and 70, not 71.
            leftRight = (int)(System.Math.Cos(angle) * 100.0);
        }

        /// <summary>
        /// Squared distance; cheaper when only comparing distances.
        /// </summary>
        public static double GetDistSQbetweenPoints(POS2D pos1, POS2D pos2)
        {
            double Xdist = Math.Abs(pos2.x - pos1.x);
            double Ydist = Math.Abs(pos2.y - pos1.y);
            double Xdistsq = (Xdist * Xdist);
            double Ydistsq = (Ydist * Ydist);
            double dist = Xdistsq + Ydistsq;
            return dist;
        }

        public static double GetDistBetweenPoints(POS2D pos1, POS2D pos2)
        {
            return Math.Sqrt(GetDistSQbetweenPoints(pos1, pos2));
        }

        public static void KeepAngleInRange(ref double angle)
        {
            // Exactly 2π is left as it is, so the range is [0, 2π].
            while (angle > Math.PI * 2)
            {
                angle -= Math.PI * 2;
            }
            while (angle < 0)
            {
                angle += Math.PI * 2;
            }
        }

        /// <summary>
        /// Smallest gap for angles in [0, 2π); 0.1 and 6.2 give about 0.18.
        /// </summary>
        public static double GetAngleBetweenAngles(double angle1, double angle2)
        {
            // Three candidates cover the wrap. For 6.2 and 0.1, d1 is 6.1, but d2 = |6.2 - 6.383|
            // ≈ 0.18. d3 handles the same case when the arguments are given in the other order.
            double d1 = Math.Abs(angle1 - angle2);
            double d2 = Math.Abs(angle1 - (angle2 + Math.PI * 2));
            double d3 = Math.Abs(angle1 + Math.PI * 2 - angle2);
            return Math.Min(d1, Math.Min(d2, d3));
        }

        /// <summary>
        /// Half a turn maps to half of 360, so π gives 180.
        /// </summary>
        public static double RadsToDegrees(double angle)
        {
            angle /= (Math.PI * 2);
            angle *= 360;
            return angle;
        }

        public static double DegreesToRads(double angle)
        {
            angle /= 360;
            angle *= (Math.PI * 2);
            return angle;
        }

        public static int LimitInt(int t, int min, int max)
        {
            // If min is above max, the second test wins and the result is always max.
            if (t < min)
                t = min;
            if (t > max)
                t = max;
            return t;
        }
        public static double LimitDouble(double t, double min, double max)
        {
            if (t < min)
                t = min;
            if (t > max)
                t = max;
            return t;
        }

        public static bool IsInRange(double t, double min, double max)
        {
            // Both ends are inclusive.
            return (t >= min && t <= max);
        }

        public static bool GetRandTrueOrFalse()
        {
            Random rand = Consts.m_rand;
            // Next(2) returns only 0 or 1, so each outcome has even odds.
            if (rand.Next(2) == 0)
                return true;
            return false;
        }

        public static void SwapInts(ref int a, ref int b)
        {
            int tmp = a;
            a = b;
            b = tmp;
        }
        public static void SwapDoubles(ref double a, ref double b)
        {
            double tmp = a;
            a = b;
            b = tmp;
        }

        public static double GetInterpolatedYpos(double Xstart, double Xend, double Xpos, double Ystart, double Yend)
        {
            double inBetweenX = Xend - Xstart;
            double offsetX = Xpos - Xstart;
            // With a zero X span, the proportion becomes offsetX times 10000 rather than a
            // division by zero. An Xpos outside the span extrapolates.
            if (inBetweenX == 0.0)
                inBetweenX = 0.0001;
            double proportionX = offsetX / inBetweenX;
            double inBetweenY = Yend - Ystart;
            double offsetY = inBetweenY * proportionX;
            // Xstart 0, Xend 10, Xpos 5, Ystart 2, Yend 4 gives proportion 0.5 and a Y of 3.
            double Ypos = Ystart + offsetY;
            return Ypos;
        }

        public static int[] CopyIntArray(int[] srcIntArr)
        {
            int[] retArr = new int[srcIntArr.GetLength(0)];
            for (int i = 0; i < srcIntArr.GetLength(0); i++)
            {
                retArr[i] = srcIntArr[i];
            }
            return retArr;
        }

        public static double GetProportionOfWayAcross(double start, double end, double proportion)
        {
            double delta = end - start;
            double offset = delta * proportion;
            // Start 10, end 20, proportion 0.25 gives 12.5. Proportions outside 0 to 1 go past the
            // ends.
            double retVal = start + offset;
            return retVal;
        }

        /// <summary>
        /// Degrees from +Y, turning toward +X: (1,0) gives 90, (0,1) gives 0, (-1,0) gives 270.
        /// </summary>
        public static double XYtoAngleDegrees(double x, double y)
        {
            if (y > 0)
                Globals.m_junk = 1;

            // bugfix
            if (y==0)
                y=0.0001;
        
            
            

            //java: y is +ve going down   from 0 at top, x +ve to right from 0 at left
            double retval = Globals.dNOTSET;
            double pi_over_2 = Math.PI/2.0;
            double xPlus = Math.Abs(x);
            double yPlus = Math.Abs(y);
            // Quadrant trace: (1,-1) takes the y<0, x>=0 branch and gives π/2 + atan(1) = 3π/4,
            // which is 135 degrees. (0,-1) divides 1 by 0, which is infinity for doubles, so atan
            // gives π/2 and the result is 180.
            if (y>=0)
            {
                if (x>=0)
                    retval = Math.Atan(xPlus/yPlus);
                else
                    retval = (pi_over_2 * 3) + Math.Atan(yPlus/xPlus);
            }
            else
            {
                if (x>=0)
                    retval = (pi_over_2 * 1) + Math.Atan(yPlus/xPlus);
                else
                    retval = (pi_over_2 * 2) + Math.Atan(xPlus/yPlus);
            }
            double retDeg = RadsToDegrees(retval);
            // The branches yield values below 2π, so these loops only guard against rounding
            // reaching 360.
            while(retDeg<0)
                retDeg+=360.0;
            while(retDeg>=360)
                retDeg-=360.0;
            return retDeg;

        }

        /// <summary>
        /// Inverse of XYtoAngleDegrees: 90 degrees gives x 1, y 0.
        /// </summary>
        public static void DegreesAngleToXYspeed(double degreesAngle, ref double Xspeed, ref double Yspeed)
        {
            double angleInRads = DegreesToRads(degreesAngle);
            // X uses sin and Y uses cos, matching the +Y origin of XYtoAngleDegrees. The result is
            // always a unit vector.
            Xspeed = Math.Sin(angleInRads);	// java y==down
            Yspeed = Math.Cos(angleInRads);
        }

        /// <summary>
        /// Signed shortest turn in degrees, positive clockwise: from 350 to 10 gives +20.
        /// </summary>
        public static double GetAngleChangeToTarget(double angle1, double angle2)
        {
            double clockwiseChangeToTarget = GetAngleToAngle(angle1, angle2);
            double anticlockwiseChangeToTarget = GetAngleToAngle(angle2, angle1);
            // On a tie the negative turn is returned: 0 to 180 gives -180, not +180.
            if (clockwiseChangeToTarget < anticlockwiseChangeToTarget)
                return clockwiseChangeToTarget;
            else
                return -anticlockwiseChangeToTarget;
        }

        public static double GetAngleDifference(double angle1, double angle2)
        {
            double clockwiseChangeToTarget = GetAngleToAngle(angle1, angle2);
            double anticlockwiseChangeToTarget = GetAngleToAngle(angle2, angle1);
            // The result is the unsigned shortest turn, from 0 to 180 for inputs in [0, 360).
            return Math.Min(clockwiseChangeToTarget, anticlockwiseChangeToTarget);
        }

        /// <summary>
        /// Clockwise turn in degrees; equal angles give 0.
        /// </summary>
        public static double GetAngleToAngle(double angle1, double angle2)
        {
            // 350 to 10 gives 20, while 10 to 350 gives 340. Inputs are assumed to be already
            // within [0, 360].
            if (angle2 >= angle1)
                return angle2 - angle1;
            else
                return angle2 + 360.0 - angle1;
        }

        //****************************************************************************
        //****************************************************************************
        public static double GetAngleToTargetPosition(POS2D ourPos, POS2D targetPos)
        {        
            double relativeTargetPosX = targetPos.x - ourPos.x;
            double relativeTargetPosY = targetPos.y - ourPos.y;
            double relativeAngleToTargetPos = XYtoAngleDegrees(relativeTargetPosX, relativeTargetPosY);
            // XYtoAngleDegrees already returns [0, 360), so this call only repeats that range
            // guard.
            KeepDegreesAngleInAllowedRange(ref relativeAngleToTargetPos);
            return relativeAngleToTargetPos;
        }

        /// <summary>
        /// Exactly 360 is left as it is, so the range is [0, 360].
        /// </summary>
        public static void KeepDegreesAngleInAllowedRange(ref double angle)
        {
            // Loops step one turn at a time, so a far out-of-range value such as -720 takes two
            // passes to reach 0.
            while (angle < 0)
            {
                angle = angle + 360.0;
            }
            while (angle > 360.0)
            {
                angle = angle - 360.0;
            }
        }
    }    
}
