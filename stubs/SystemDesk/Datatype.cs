// Stand-in for the host program (torneTec.SystemDesk): data types, scalings with their conversions, and
// constants, plain enough to let the LDF import plug-in run. ConversionHelper computes the conversions.
namespace torneTec.SystemDesk.Entities.SoftwareSystems.Datatype
{
    using System.Collections.Generic;
    using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;

    /// <summary>
    /// The base types of a data type.
    /// </summary>
    public enum BaseTypeEnum
    {
        /// <summary>A truth value.</summary>
        Boolean,

        /// <summary>A 32-bit float.</summary>
        Single,

        /// <summary>A 64-bit float.</summary>
        Double,

        /// <summary>A signed 16-bit integer.</summary>
        Int16,

        /// <summary>A signed 32-bit integer.</summary>
        Int32,

        /// <summary>A signed 8-bit integer.</summary>
        SByte,

        /// <summary>An unsigned 16-bit integer.</summary>
        UInt16,

        /// <summary>An unsigned 32-bit integer.</summary>
        UInt32,

        /// <summary>An unsigned 8-bit integer.</summary>
        UInt8,

        /// <summary>A text.</summary>
        String
    }

    /// <summary>
    /// A minimum or maximum of a data type.
    /// </summary>
    public class Limit
    {
        /// <summary>
        /// Initializes a limit.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="inclusive">Whether the value itself is allowed.</param>
        public Limit(double value, bool inclusive)
        {
            this.Value = value;
            this.Inclusive = inclusive;
        }

        /// <summary>Gets the value.</summary>
        public double Value { get; private set; }

        /// <summary>Gets whether the value itself is allowed.</summary>
        public bool Inclusive { get; private set; }
    }

    /// <summary>
    /// A data type with its base type, limits and scaling.
    /// </summary>
    public class DataTypeValue : NamedElementBase
    {
        /// <summary>
        /// Initializes a data type.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="baseType">The base type.</param>
        /// <param name="owner">The owner (may be null).</param>
        public DataTypeValue(string name, BaseTypeEnum baseType, BaseElement owner)
            : base(owner)
        {
            this.TrySetName(name);
            this.BaseType = baseType;
        }

        /// <summary>Gets or sets the base type.</summary>
        public BaseTypeEnum BaseType { get; set; }

        /// <summary>Gets the minimum (null when unset).</summary>
        public Limit MinValue { get; private set; }

        /// <summary>Gets the maximum (null when unset).</summary>
        public Limit MaxValue { get; private set; }

        /// <summary>Gets the scaling (null when there is none).</summary>
        public ScalingValue Scaling { get; private set; }

        /// <summary>Gets the array width (null for a scalar).</summary>
        public int? ArrayWidth { get; private set; }

        /// <summary>Sets the base type.</summary>
        /// <param name="type">The base type.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetBaseType(BaseTypeEnum type)
        {
            this.BaseType = type;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the minimum.</summary>
        /// <param name="limit">The limit.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetMinValue(Limit limit)
        {
            this.MinValue = limit;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the maximum.</summary>
        /// <param name="limit">The limit.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetMaxValue(Limit limit)
        {
            this.MaxValue = limit;
            return ElementCheckResult.Success;
        }

        /// <summary>Checks that the minimum can be read.</summary>
        /// <returns>The check result.</returns>
        public ElementCheckResult CheckGetMinValue()
        {
            return ElementCheckResult.Success;
        }

        /// <summary>Checks that the maximum can be read.</summary>
        /// <returns>The check result.</returns>
        public ElementCheckResult CheckGetMaxValue()
        {
            return ElementCheckResult.Success;
        }

        /// <summary>Checks that the scaling can be read.</summary>
        /// <returns>The check result.</returns>
        public ElementCheckResult CheckGetScaling()
        {
            return ElementCheckResult.Success;
        }

        /// <summary>Creates a new scaling for the data type, replacing the current one.</summary>
        /// <returns>The scaling.</returns>
        public ScalingValue SetNewScaling()
        {
            this.TrySetScaling(new ScalingValue());
            return this.Scaling;
        }

        /// <summary>Sets the scaling.</summary>
        /// <param name="scaling">The scaling.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetScaling(ScalingValue scaling)
        {
            if (this.Scaling != null)
            {
                this.Scaling.Owner = null;
            }

            this.Scaling = scaling;
            scaling.Owner = this;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the array width.</summary>
        /// <param name="width">The width.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetArrayWidth(int width)
        {
            this.ArrayWidth = width;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A physical unit.
    /// </summary>
    public class UnitValue : NamedElementBase
    {
    }

    /// <summary>
    /// A scaling: the internal-to-physical conversion of a data type, with its unit.
    /// </summary>
    public class ScalingValue : NamedElementBase
    {
        /// <summary>Gets the conversion (null when there is none).</summary>
        public BaseElement InternalToPhysConversion { get; private set; }

        /// <summary>Gets the unit (null when there is none).</summary>
        public BaseElement Unit { get; private set; }

        /// <summary>Sets the conversion.</summary>
        /// <param name="conversion">The conversion.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetInternalToPhysConversion(BaseElement conversion)
        {
            this.InternalToPhysConversion = conversion;
            return ElementCheckResult.Success;
        }

        /// <summary>Creates a unit with this name, replacing the current one.</summary>
        /// <param name="name">The unit name.</param>
        /// <returns>The unit.</returns>
        public BaseElement SetNewUnit(string name)
        {
            UnitValue unit = new UnitValue();
            unit.TrySetName(name);
            unit.Owner = this;
            this.Unit = unit;
            return unit;
        }

        /// <summary>Copies the scaling with its conversion and unit.</summary>
        /// <returns>The copy.</returns>
        public BaseElement DeepCopy()
        {
            ScalingValue copy = new ScalingValue();
            copy.TrySetName(this.Name);
            if (this.Unit != null)
            {
                copy.SetNewUnit(((INamedEntity)this.Unit).Name);
            }

            BaseElement conversion = this.InternalToPhysConversion;
            LinearAndSymbolicConversion linearAndSymbolic = conversion as LinearAndSymbolicConversion;
            RationalAndSymbolicConversion rationalAndSymbolic = conversion as RationalAndSymbolicConversion;
            if (conversion is LinearConversion)
            {
                LinearConversion linear = new LinearConversion(copy);
                ((LinearConversion)conversion).CopyTo(linear);
                copy.TrySetInternalToPhysConversion(linear);
            }
            else if (conversion is RationalConversion)
            {
                RationalConversion rational = new RationalConversion(copy);
                ((RationalConversion)conversion).CopyTo(rational);
                copy.TrySetInternalToPhysConversion(rational);
            }
            else if (conversion is SymbolicConversion)
            {
                SymbolicConversion symbolic = new SymbolicConversion(copy);
                ((SymbolicConversion)conversion).CopyTo(symbolic);
                copy.TrySetInternalToPhysConversion(symbolic);
            }
            else if (linearAndSymbolic != null)
            {
                LinearAndSymbolicConversion combined = new LinearAndSymbolicConversion(copy);
                linearAndSymbolic.LinearScale.CopyTo(combined.LinearScale);
                linearAndSymbolic.SymbolicScale.CopyTo(combined.SymbolicScale);
                copy.TrySetInternalToPhysConversion(combined);
            }
            else if (rationalAndSymbolic != null)
            {
                RationalAndSymbolicConversion combined = new RationalAndSymbolicConversion(copy);
                rationalAndSymbolic.RationalScale.CopyTo(combined.RationalScale);
                rationalAndSymbolic.SymbolicScale.CopyTo(combined.SymbolicScale);
                copy.TrySetInternalToPhysConversion(combined);
            }

            return copy;
        }
    }

    /// <summary>
    /// A linear conversion: phys = internal * Lsb + Offset.
    /// </summary>
    public class LinearConversion : BaseElement
    {
        /// <summary>Initializes a conversion owned by <paramref name="owner"/>.</summary>
        /// <param name="owner">The owner.</param>
        public LinearConversion(BaseElement owner)
            : base(owner)
        {
        }

        /// <summary>Gets or sets the factor.</summary>
        public double Lsb { get; set; }

        /// <summary>Gets or sets the offset.</summary>
        public double Offset { get; set; }

        /// <summary>Copies the formula into <paramref name="target"/>.</summary>
        /// <param name="target">The conversion copied into.</param>
        internal void CopyTo(LinearConversion target)
        {
            target.Lsb = this.Lsb;
            target.Offset = this.Offset;        }
    }

    /// <summary>
    /// A rational conversion: phys = (n0 + n1 x + n2 x^2) / (d0 + d1 x + d2 x^2).
    /// </summary>
    public class RationalConversion : BaseElement
    {
        private readonly double[] numerator = new double[3];

        private readonly double[] denominator = new double[3];

        /// <summary>Initializes a conversion owned by <paramref name="owner"/>.</summary>
        /// <param name="owner">The owner.</param>
        public RationalConversion(BaseElement owner)
            : base(owner)
        {
        }

        /// <summary>Gets the numerator coefficients n0, n1, n2.</summary>
        public IList<double> Numerator
        {
            get { return this.numerator; }
        }

        /// <summary>Gets the denominator coefficients d0, d1, d2.</summary>
        public IList<double> Denominator
        {
            get { return this.denominator; }
        }

        /// <summary>Sets the coefficients.</summary>
        /// <param name="n0">Numerator constant.</param>
        /// <param name="d0">Denominator constant.</param>
        /// <param name="n1">Numerator factor of x.</param>
        /// <param name="d1">Denominator factor of x.</param>
        /// <param name="n2">Numerator factor of x^2.</param>
        /// <param name="d2">Denominator factor of x^2.</param>
        public void SetRational(double n0, double d0, double n1, double d1, double n2, double d2)
        {
            this.numerator[0] = n0;
            this.numerator[1] = n1;
            this.numerator[2] = n2;
            this.denominator[0] = d0;
            this.denominator[1] = d1;
            this.denominator[2] = d2;
        }

        /// <summary>Copies the formula into <paramref name="target"/>.</summary>
        /// <param name="target">The conversion copied into.</param>
        internal void CopyTo(RationalConversion target)
        {
            target.SetRational(this.numerator[0], this.denominator[0], this.numerator[1], this.denominator[1], this.numerator[2], this.denominator[2]);        }
    }

    /// <summary>
    /// A symbolic conversion: internal values with labels.
    /// </summary>
    public class SymbolicConversion : BaseElement
    {
        private readonly EntityList<SymbolValuePair> symbolValuePairs;

        /// <summary>Initializes a conversion owned by <paramref name="owner"/>.</summary>
        /// <param name="owner">The owner.</param>
        public SymbolicConversion(BaseElement owner)
            : base(owner)
        {
            this.symbolValuePairs = new EntityList<SymbolValuePair>(this);
        }

        /// <summary>Gets the value-label pairs.</summary>
        public IEntityList<SymbolValuePair> SymbolValuePairs
        {
            get { return this.symbolValuePairs; }
        }

        /// <summary>Adds a new value-label pair.</summary>
        /// <returns>The pair.</returns>
        public SymbolValuePair AddNewSymbolValuePair()
        {
            return this.symbolValuePairs.Add(new SymbolValuePair());
        }

        /// <summary>Copies the pairs into <paramref name="target"/>.</summary>
        /// <param name="target">The conversion copied into.</param>
        internal void CopyTo(SymbolicConversion target)
        {
            foreach (SymbolValuePair pair in this.symbolValuePairs)
            {
                SymbolValuePair newPair = target.AddNewSymbolValuePair();
                newPair.TrySetInternalPhysicalValue(pair.InternalPhysicalValue);
                newPair.TrySetLabel(pair.Label);
            }
        }
    }

    /// <summary>
    /// A linear conversion with labelled values.
    /// </summary>
    public class LinearAndSymbolicConversion : BaseElement
    {
        /// <summary>Initializes a conversion owned by <paramref name="owner"/>.</summary>
        /// <param name="owner">The owner.</param>
        public LinearAndSymbolicConversion(BaseElement owner)
            : base(owner)
        {
            this.LinearScale = new LinearConversion(this);
            this.SymbolicScale = new SymbolicConversion(this);
        }

        /// <summary>Gets the linear part.</summary>
        public LinearConversion LinearScale { get; private set; }

        /// <summary>Gets the symbolic part.</summary>
        public SymbolicConversion SymbolicScale { get; private set; }
    }

    /// <summary>
    /// A rational conversion with labelled values.
    /// </summary>
    public class RationalAndSymbolicConversion : BaseElement
    {
        /// <summary>Initializes a conversion owned by <paramref name="owner"/>.</summary>
        /// <param name="owner">The owner.</param>
        public RationalAndSymbolicConversion(BaseElement owner)
            : base(owner)
        {
            this.RationalScale = new RationalConversion(this);
            this.SymbolicScale = new SymbolicConversion(this);
        }

        /// <summary>Gets the rational part.</summary>
        public RationalConversion RationalScale { get; private set; }

        /// <summary>Gets the symbolic part.</summary>
        public SymbolicConversion SymbolicScale { get; private set; }
    }

    /// <summary>
    /// An internal value with its label.
    /// </summary>
    public class SymbolValuePair : BaseElement
    {
        /// <summary>Gets the internal value.</summary>
        public double InternalPhysicalValue { get; private set; }

        /// <summary>Gets the label.</summary>
        public string Label { get; private set; }

        /// <summary>Sets the internal value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetInternalPhysicalValue(double value)
        {
            this.InternalPhysicalValue = value;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the label.</summary>
        /// <param name="label">The label.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetLabel(string label)
        {
            this.Label = label;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// Computes a scaling's conversion in both directions.
    /// </summary>
    public static class ConversionHelper
    {
        /// <summary>
        /// Converts an internal value into the physical one; a symbolic conversion or none leaves it as it is.
        /// </summary>
        /// <param name="scaling">The scaling (may be null).</param>
        /// <param name="internalValue">The internal value.</param>
        /// <param name="physicalValue">The physical value.</param>
        /// <returns>False when the formula has no value there.</returns>
        public static bool TryConvertInternalIntoPhysicalValue(ScalingValue scaling, double internalValue, out double physicalValue)
        {
            physicalValue = internalValue;
            LinearConversion linear;
            RationalConversion rational;
            GetFormula(scaling, out linear, out rational);
            if (linear != null)
            {
                physicalValue = (internalValue * linear.Lsb) + linear.Offset;
            }
            else if (rational != null)
            {
                IList<double> n = rational.Numerator;
                IList<double> d = rational.Denominator;
                double divisor = d[0] + (d[1] * internalValue) + (d[2] * internalValue * internalValue);
                if (divisor == 0)
                {
                    return false;
                }

                physicalValue = (n[0] + (n[1] * internalValue) + (n[2] * internalValue * internalValue)) / divisor;
            }

            return true;
        }

        /// <summary>
        /// Converts a physical value into the internal one where the formula is linear in the internal value.
        /// </summary>
        /// <param name="scaling">The scaling (may be null).</param>
        /// <param name="physicalValue">The physical value.</param>
        /// <param name="internalValue">The internal value (the physical value when it cannot be solved).</param>
        /// <returns>False when the formula cannot be solved for the internal value.</returns>
        public static bool TryConvertPhysicalIntoInternalValue(ScalingValue scaling, double physicalValue, out double internalValue)
        {
            internalValue = physicalValue;
            LinearConversion linear;
            RationalConversion rational;
            GetFormula(scaling, out linear, out rational);
            if (linear != null)
            {
                if (linear.Lsb == 0)
                {
                    return false;
                }

                internalValue = (physicalValue - linear.Offset) / linear.Lsb;
            }
            else if (rational != null)
            {
                // p = (n0 + n1 x) / (d0 + d1 x)  =>  x = (p d0 - n0) / (n1 - p d1)
                IList<double> n = rational.Numerator;
                IList<double> d = rational.Denominator;
                double factor = n[1] - (physicalValue * d[1]);
                if (n[2] != 0 || d[2] != 0 || factor == 0)
                {
                    return false;
                }

                internalValue = ((physicalValue * d[0]) - n[0]) / factor;
            }

            return true;
        }

        private static void GetFormula(ScalingValue scaling, out LinearConversion linear, out RationalConversion rational)
        {
            BaseElement conversion = scaling == null ? null : scaling.InternalToPhysConversion;
            LinearAndSymbolicConversion linearAndSymbolic = conversion as LinearAndSymbolicConversion;
            RationalAndSymbolicConversion rationalAndSymbolic = conversion as RationalAndSymbolicConversion;
            linear = linearAndSymbolic != null ? linearAndSymbolic.LinearScale : conversion as LinearConversion;
            rational = rationalAndSymbolic != null ? rationalAndSymbolic.RationalScale : conversion as RationalConversion;
        }
    }
}

namespace torneTec.SystemDesk.Entities.SoftwareSystems.Variables
{
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;

    /// <summary>
    /// A named constant.
    /// </summary>
    public class ConstantValue : NamedElementBase
    {
        /// <summary>
        /// Initializes a constant.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="owner">The owner.</param>
        public ConstantValue(string name, BaseElement owner)
            : base(owner)
        {
            this.TrySetName(name);
        }

        /// <summary>Gets the value.</summary>
        public double Value { get; private set; }

        /// <summary>Sets the value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetConstant(double value)
        {
            this.Value = value;
            return ElementCheckResult.Success;
        }
    }
}
