/*
 * Describes one effect on an animatable object: its name and type, its start time and duration,
 * and up to seven general parameters. By default it is an Entry effect named SlideFromLeft that
 * starts at 1 and lasts 40. The name, type, time and param members are properties, which
 * XamlWriter saves and the project loader reads back. The logical* values are public fields, so
 * XamlWriter does not write them and they come back as 0 from the constructor after a load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Animaton
{
    public class Effects
    {
        public string effectsName { get; set; }
        public string effectsType { get; set; }
        public double startTime { get; set; }
        public double duration { get; set; }
        public double param1 { get; set; }
        public double param2 { get; set; }
        public double param3 { get; set; }
        public double param4 { get; set; }
        public string param5 { get; set; }
        public string param6 { get; set; }
        public Color param7 { get; set; }

        public double logicalvalue;
        public double logicalvalue1;
        public double logicalvalue2;
        public double logicalvalue3;
        public double logicalinc;
        public double logicalinc1;
        public double logicalinc2;
        public double logicalinc3;
        public double logicalstart;
        public double logicalstart1;
        public double logicalstart2;
        public double logicalstart3;
        public double logicalfinish;
        public double logicalfinish1;
        public double logicalfinish2;
        public double logicalfinish3;
        public string _class { get; set; }
        public string _classProperty { get; set; }
        public string _refString { get; set; }

        public Effects()
        {
            effectsName = "SlideFromLeft";
            effectsType = "Entry";
            startTime = 1;
            duration = 40;
            logicalvalue = 0;
            logicalvalue1 = 0;
            logicalvalue2 = 0;
            logicalvalue3 = 0;
            logicalinc = 0;
            logicalinc1 = 0;
            logicalinc2 = 0;
            logicalinc3 = 0;
            logicalstart = 0;
            logicalstart1 = 0;
            logicalstart2 = 0;
            logicalstart3 = 0;
            logicalfinish = 0;
            logicalfinish1 = 0;
            logicalfinish2 = 0;
            logicalfinish3 = 0;
            param1 =0;
            param2 = 0;
            param3 =0;
            param4 = 0;
            param5 = "";
            param6 = "";
            _class = "Basic";
            _classProperty = "";
            _refString = "";
        }

        /// <summary>
        /// Adds the duration to the start time; with the defaults, 1 + 40 gives 41.
        /// </summary>
        public double MaxFinalTime()
        {
            return (this.startTime + this.duration);
        }

        /// <summary>
        /// MemberwiseClone copies every field. The string members are shared but immutable, and
        /// Color is a struct, so changing the copy leaves the original unchanged.
        /// </summary>
        public Effects Copy()
        {
            return (Effects)this.MemberwiseClone();
        }

    }    
}
