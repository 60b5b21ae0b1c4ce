using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarviVo
{
    /// <summary>
    /// Components start at -99 to mark them unset. No range check is made, so values are stored
    /// exactly as given.
    /// </summary>
    public class Colour
    {
        public int red   = Globals.iNOTSET;
        public int green = Globals.iNOTSET; 
        public int blue  = Globals.iNOTSET;

        public Colour()
        { 
        }

        //these 3 params must be between [0-255] inclusive.
        public Colour( int r, int g, int b)
        {                    
            SetCol(r, g, b);
        }

        /// <summary>
        /// the parameters of this function must be between [0-255] inclusive
        /// </summary>        
        public void SetCol(int r, int g, int b)
        {
            red    = r;
            green  = g;  
            blue   = b;
        }

        public static Colour Black()
        {
            Colour ret = new Colour(0, 0, 0);
            return ret;
        }

        public static Colour White()
        {
            Colour ret = new Colour(255, 255, 255);
            return ret;
        }

        public static Colour ColorToColour(Color color)
        {
            // Alpha is dropped.
            Colour ret = new Colour(color.R, color.G, color.B);
            return ret;
        }
    }

    /// <summary>
    /// Per-channel scale and offset. -99 marks fields that were never set.
    /// </summary>
    public class ShadedImageColour
    {        
        public double m_redScale = Globals.dNOTSET;
        public double m_greenScale = Globals.dNOTSET;
        public double m_blueScale = Globals.dNOTSET;
        public int m_redOffset = Globals.iNOTSET;
        public int m_greenOffset = Globals.iNOTSET;
        public int m_blueOffset = Globals.iNOTSET;

        public ShadedImageColour()
        {
            SetFixedDefaultColour();
        }

        public ShadedImageColour(ShadedImageColour src)
        {
            // A null source leaves every field at -99, unlike the parameterless constructor, which
            // applies the fixed default.
            if ( src != null )
            {
                m_redScale = src.m_redScale;
                m_greenScale = src.m_greenScale;
                m_blueScale = src.m_blueScale;
                m_redOffset = src.m_redOffset;
                m_greenOffset = src.m_greenOffset;
                m_blueOffset = src.m_blueOffset;
            }
        }

        public ShadedImageColour(double redScale, double greenScale, double blueScale, int redOffset, int greenOffset, int blueOffset)
        {
            SetShadeColour(redScale, greenScale, blueScale, redOffset, greenOffset, blueOffset);
        }



        public void SetShadeColour(double redScale, double greenScale, double blueScale, int redOffset, int greenOffset, int blueOffset)
        {
            m_redScale = redScale;
            m_greenScale = greenScale;
            m_blueScale = blueScale;
            m_redOffset = redOffset;
            m_greenOffset = greenOffset;
            m_blueOffset = blueOffset;
        }

        /// <summary>
        /// Scales fall in [0.5, 1.49]. Red and green offsets fall in [-50, 49], and blue in [-30,
        /// 69]. The draw is repeated while red exceeds green or blue in scale or offset, up to
        /// three draws in all; the third draw is kept whatever it holds.
        /// </summary>
        public void SetRandomColour()
        {
            //this can repeat more than once
            bool bColoursSortedNicely = true;
            int repeats = 0;
            do
            {
                // The Random is shared and System.Random is not thread-safe, so calls must stay on
                // one thread.
                Random rnd2 = Consts.m_rand;
                this.m_redScale = ((double)rnd2.Next(100)) / 100.0d + 0.5d;
                this.m_greenScale = ((double)rnd2.Next(100)) / 100.0d + 0.5d;
                this.m_blueScale = ((double)rnd2.Next(100)) / 100.0d + 0.5d;

                this.m_redOffset = rnd2.Next(100) - 50;
                this.m_greenOffset = rnd2.Next(100) - 50;
                this.m_blueOffset = rnd2.Next(100) - 50 + 20;

                repeats++;
                bColoursSortedNicely = true;
                if ( m_redScale > m_greenScale || m_redScale > m_blueScale || m_redOffset > m_greenOffset || m_redOffset > m_blueOffset)
                {
                    if (repeats < 3)
                    {
                        bColoursSortedNicely = false;
                    }
                }
            }
            while (bColoursSortedNicely == false);
        }

        public void SetFixedDefaultColour()
        {
            this.m_redScale   = 1.0d;
            this.m_greenScale = 1.0d;
            this.m_blueScale  = 1.0d;
            this.m_redOffset   = 0;
            // The default leaves scales at 1 and adds 255 to green only.
            this.m_greenOffset = 255;
            this.m_blueOffset  = 0;
        }

        public void SetBlueColour()
        {
            this.m_redScale = 1.0d;
            this.m_greenScale = 1.0d;
            this.m_blueScale = 1.0d;
            this.m_redOffset = 0;
            this.m_greenOffset = 0;
            this.m_blueOffset = 100;
        }

        public bool IsColourTheSame(ShadedImageColour other)
        {
            // Exact double comparison. A null argument throws.
            if(m_redScale != other.m_redScale)
                return false;
            if(m_greenScale != other.m_greenScale)
                return false;
            if(m_blueScale != other.m_blueScale)
                return false;
            
            if(m_redOffset != other.m_redOffset)
                return false;              
            if(m_greenOffset != other.m_greenOffset) 
                return false;
            if(m_blueOffset != other.m_blueOffset) 
                return false;
        
            return true;
        }

        /// <summary>
        /// The effect accumulates: calling this twice takes a scale of 1.0 to 1.5, then 2.25, and
        /// adds 100 to each offset.
        /// </summary>
        public void AdjustForSnow()
        {
            this.m_redOffset += 50;
            this.m_greenOffset += 50;
            this.m_blueOffset += 50;

            m_redScale *= 1.5d;
            m_greenScale *= 1.5d;
            m_blueScale *= 1.5d;
        }
    }
}
