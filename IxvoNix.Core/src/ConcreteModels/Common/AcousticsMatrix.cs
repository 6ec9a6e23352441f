/*
 * Keeps a fixed 4x4 grid of bindable boolean cells that can be addressed by an integer pair or by
 * a "row-column" string, and enumerated in row-major order. Equals and GetHashCode compare only
 * the cells' Prop values. The converter stores the grid as a JSON string that itself holds a JSON
 * array of "True"/"False" strings. Writing and reading both follow the row-major enumeration, so
 * they must keep the same cell order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxvoNix.Core.ConcreteModels.Common
{
    [Serializable]
    [JsonConverter(typeof(AcousticsMatrixConverter))]
    public class AcousticsMatrix : ObservableModel, IEnumerable<PrimitiveTypeBindingHelper<bool>>
    {
        #region Const Data
        /// <summary>
        /// Four per side gives 16 cells; Equals, GetHashCode and the converter's length check all
        /// depend on it.
        /// </summary>
        private const int ACOUSTICS_MATRIX_DIMESION = 4;
        #endregion

        #region Members
        [JsonProperty]
        private PrimitiveTypeBindingHelper<bool>[,] _fields;
        #endregion

        #region Constructors
        [JsonConstructor]
        public AcousticsMatrix()
        {
            _fields = new PrimitiveTypeBindingHelper<bool>[ACOUSTICS_MATRIX_DIMESION, ACOUSTICS_MATRIX_DIMESION];

            // Each slot is filled so that Prop reads in Equals, GetHashCode and the converter do
            // not meet an empty slot on a new matrix.
            for (int r = 0; r < ACOUSTICS_MATRIX_DIMESION; ++r)
                for (int c = 0; c < ACOUSTICS_MATRIX_DIMESION; ++c)
                    _fields[r, c] = new PrimitiveTypeBindingHelper<bool>();
        }
        #endregion

        #region Overretten
        #region Operators
        public PrimitiveTypeBindingHelper<bool> this[int c1, int c2]
        {
            get { return _fields[c1, c2]; }
            // Replaces the whole cell object rather than setting its Prop value.
            set { _fields[c1, c2] = value; }
        }
        #endregion

        (int row, int column) SplitIndex(string index)
        {
            // "2-3" gives row 2, column 3. "-1-2" splits into three parts and is rejected,
            // non-numeric parts make int.Parse throw, and numbers past 3 fail at the array index.
            string[] split_index_parts = index.Split('-');
            if (split_index_parts.Length != 2)
                throw new ArgumentException("The provided index is not valid");

            return (int.Parse(split_index_parts[0]), int.Parse(split_index_parts[1]));
        }

        public PrimitiveTypeBindingHelper<bool> this[string index]
        {
            get {
                (int row, int column) = SplitIndex(index);
                return _fields[row, column]; 
            }
            set
            {
                (int row, int column) = SplitIndex(index);
                _fields[row, column] = value; 
            }
        }

        /// <summary>
        /// Hands out the internal array itself, so writes through the result change this matrix.
        /// </summary>
        public static implicit operator PrimitiveTypeBindingHelper<bool>[,](AcousticsMatrix aMatrix) 
        { 
            return aMatrix._fields; 
        }
        #endregion


        #region Equals & GetHashCode
        public override bool Equals(object obj)
        {
            // A null argument also fails this check and returns false.
            if (!(obj is AcousticsMatrix))
                return false;

            var aManixRef = obj as AcousticsMatrix;

            for (int r = 0; r < ACOUSTICS_MATRIX_DIMESION; ++r)
                for (int c = 0; c < ACOUSTICS_MATRIX_DIMESION; ++c)
                    if (_fields[r, c].Prop != aManixRef._fields[r, c].Prop)
                        return false;

            return true;
        }

        public override int GetHashCode()
        {
            int output = 0;

            // bool hashes are 1 for true and 0 for false, so the XOR is the parity of the true
            // count: three true cells give 1, four give 0. Equal matrices therefore always get
            // equal hashes.
            for (int r = 0; r < ACOUSTICS_MATRIX_DIMESION; ++r)
                for (int c = 0; c < ACOUSTICS_MATRIX_DIMESION; ++c)
                    output ^= _fields[r, c].Prop.GetHashCode();

            return output;
        }
        #endregion
        #region IEnumerable
        public IEnumerator<PrimitiveTypeBindingHelper<bool>> GetEnumerator()
        {
            // Cast walks a 2D array row by row: [0,0], [0,1] … [3,3].
            return _fields.Cast<PrimitiveTypeBindingHelper<bool>>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }

    public class AcousticsMatrixConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AcousticsMatrix);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Expects the token to be a string whose text is a JSON array, which is what WriteJson
            // produces.
            var bValueVector = JsonConvert.DeserializeObject<string[]>(reader.Value as string);

            // If there are enough items - copy into acoutics matrix
            var aMatrix = new AcousticsMatrix();
            if (bValueVector.Length != aMatrix.Count())
                throw new ArgumentException("Could not deserialize acoustics matrix");

            ForEach.Double(bValueVector, aMatrix, (boolValueString, boolBind) =>
            {
                // Only an exact, case-sensitive "True" sets a cell; any other string leaves the
                // cell as constructed.
                if (string.Compare(boolValueString, true.ToString()) == 0)
                    boolBind.Prop = true;
            });

            return aMatrix;
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var boolVector = (value as AcousticsMatrix).Select(x => x.Prop.ToString()).ToArray();
            // Writes the array's JSON text as a single string value, matching the double parse in
            // ReadJson.
            writer.WriteValue(JsonConvert.SerializeObject(boolVector));
        }
    }
}
