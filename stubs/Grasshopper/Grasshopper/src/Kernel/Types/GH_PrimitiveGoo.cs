// Stand-in for Grasshopper's standard value goo (McNeel's Grasshopper.dll): text, numbers,
// integers, booleans, colours and the generic object wrapper, with the casts between them and
// their archive form.
using GH_IO.Serialization;
using System;
using System.Drawing;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_String : GH_Goo<string>
    {
        public GH_String() { m_value = string.Empty; }
        public GH_String(string text) : base(text) { }
        public GH_String(GH_String other) : base(other.m_value) { }

        public override bool IsValid => m_value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "Represents a list of characters";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override string ToString() => m_value ?? string.Empty;

        public override bool CastFrom(object source) => GH_Convert.ToString(source, out m_value, GH_Conversion.Both);

        /// <summary>
        /// Overrides with an out target, as the stub's base declares it; Grasshopper's goo types
        /// override CastTo&lt;Q&gt;(ref Q target) instead.
        /// </summary>
        public override bool CastTo<Q>(out Q target)
        {
            object result = null;
            if (typeof(Q).IsAssignableFrom(typeof(string))) result = m_value;
            else if (typeof(Q).IsAssignableFrom(typeof(GH_String))) result = this;
            else if (typeof(Q) == typeof(double) && GH_Convert.ToDouble(m_value, out double d, GH_Conversion.Both)) result = d;
            else if (typeof(Q) == typeof(int) && GH_Convert.ToInt32(m_value, out int i, GH_Conversion.Both)) result = i;
            else if (typeof(Q) == typeof(bool) && GH_Convert.ToBoolean(m_value, out bool b, GH_Conversion.Both)) result = b;
            else if (typeof(Q) == typeof(GH_Number) && GH_Convert.ToDouble(m_value, out d, GH_Conversion.Both)) result = new GH_Number(d);
            else if (typeof(Q) == typeof(GH_Integer) && GH_Convert.ToInt32(m_value, out i, GH_Conversion.Both)) result = new GH_Integer(i);
            else if (typeof(Q) == typeof(GH_Boolean) && GH_Convert.ToBoolean(m_value, out b, GH_Conversion.Both)) result = new GH_Boolean(b);
            return GH_Convert.Finish(result, out target);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("string", m_value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            m_value = reader.GetString("string");
            return true;
        }
    }

    public partial class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double number) : base(number) { }
        public GH_Number(GH_Number other) : base(other.m_value) { }

        public override bool IsValid => !double.IsNaN(m_value) && !double.IsInfinity(m_value);
        public override string TypeName => "Number";
        public override string TypeDescription => "Represents a numeric value";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);

        public override bool CastFrom(object source) => GH_Convert.ToDouble(source, out m_value, GH_Conversion.Both);

        public override bool CastTo<Q>(out Q target)
        {
            object result = null;
            if (typeof(Q).IsAssignableFrom(typeof(double))) result = m_value;
            else if (typeof(Q).IsAssignableFrom(typeof(GH_Number))) result = this;
            else if (typeof(Q) == typeof(int)) result = (int)Math.Round(m_value);
            else if (typeof(Q) == typeof(bool)) result = m_value != 0;
            else if (typeof(Q) == typeof(string)) result = ToString();
            else if (typeof(Q) == typeof(GH_Integer)) result = new GH_Integer((int)Math.Round(m_value));
            else if (typeof(Q) == typeof(GH_Boolean)) result = new GH_Boolean(m_value != 0);
            else if (typeof(Q) == typeof(GH_String)) result = new GH_String(ToString());
            return GH_Convert.Finish(result, out target);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("number", m_value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            m_value = reader.GetDouble("number");
            return true;
        }
    }

    public partial class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int number) : base(number) { }
        public GH_Integer(GH_Integer other) : base(other.m_value) { }

        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "Represents an integer value";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);

        public override bool CastFrom(object source) => GH_Convert.ToInt32(source, out m_value, GH_Conversion.Both);

        public override bool CastTo<Q>(out Q target)
        {
            object result = null;
            if (typeof(Q).IsAssignableFrom(typeof(int))) result = m_value;
            else if (typeof(Q).IsAssignableFrom(typeof(GH_Integer))) result = this;
            else if (typeof(Q) == typeof(double)) result = (double)m_value;
            else if (typeof(Q) == typeof(bool)) result = m_value != 0;
            else if (typeof(Q) == typeof(string)) result = ToString();
            else if (typeof(Q) == typeof(GH_Number)) result = new GH_Number(m_value);
            else if (typeof(Q) == typeof(GH_Boolean)) result = new GH_Boolean(m_value != 0);
            else if (typeof(Q) == typeof(GH_String)) result = new GH_String(ToString());
            return GH_Convert.Finish(result, out target);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("number", m_value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            m_value = reader.GetInt32("number");
            return true;
        }
    }

    public partial class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public GH_Boolean(GH_Boolean other) : base(other.m_value) { }

        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "Represents a boolean state";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override string ToString() => m_value ? "True" : "False";

        public override bool CastFrom(object source) => GH_Convert.ToBoolean(source, out m_value, GH_Conversion.Both);

        public override bool CastTo<Q>(out Q target)
        {
            object result = null;
            if (typeof(Q).IsAssignableFrom(typeof(bool))) result = m_value;
            else if (typeof(Q).IsAssignableFrom(typeof(GH_Boolean))) result = this;
            else if (typeof(Q) == typeof(int)) result = m_value ? 1 : 0;
            else if (typeof(Q) == typeof(double)) result = m_value ? 1.0 : 0.0;
            else if (typeof(Q) == typeof(string)) result = ToString();
            else if (typeof(Q) == typeof(GH_Integer)) result = new GH_Integer(m_value ? 1 : 0);
            else if (typeof(Q) == typeof(GH_Number)) result = new GH_Number(m_value ? 1 : 0);
            else if (typeof(Q) == typeof(GH_String)) result = new GH_String(ToString());
            return GH_Convert.Finish(result, out target);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("boolean", m_value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            m_value = reader.GetBoolean("boolean");
            return true;
        }
    }

    public partial class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { m_value = Color.Black; }
        public GH_Colour(Color colour) : base(colour) { }
        public GH_Colour(GH_Colour other) : base(other.m_value) { }

        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "Represents an ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override string ToString() => m_value.A == 255
            ? $"{m_value.R},{m_value.G},{m_value.B}"
            : $"{m_value.A},{m_value.R},{m_value.G},{m_value.B}";

        public override bool CastFrom(object source) => GH_Convert.ToColor(source, out m_value, GH_Conversion.Both);

        public override bool CastTo<Q>(out Q target)
        {
            object result = null;
            if (typeof(Q).IsAssignableFrom(typeof(Color))) result = m_value;
            else if (typeof(Q).IsAssignableFrom(typeof(GH_Colour))) result = this;
            else if (typeof(Q) == typeof(string)) result = ToString();
            else if (typeof(Q) == typeof(GH_String)) result = new GH_String(ToString());
            return GH_Convert.Finish(result, out target);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDrawingColor("color", m_value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            m_value = reader.GetDrawingColor("color");
            return true;
        }
    }

    /// <summary>Holds any object that has no goo of its own.</summary>
    public partial class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object obj) : base(obj) { }

        public override bool IsValid => m_value != null;
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override string ToString() => m_value?.ToString() ?? "Null";

        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            return true;
        }

        /// <summary>Text and numbers (the values typed into a generic parameter) are archived.</summary>
        public override bool Write(GH_IWriter writer)
        {
            if (m_value is string text) writer.SetString("string", text);
            else if (m_value is double number) writer.SetDouble("number", number);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("string")) m_value = reader.GetString("string");
            else if (reader.ItemExists("number")) m_value = reader.GetDouble("number");
            return true;
        }
    }
}
