/*
 * Writes one Unity SerializedProperty as a single JSON value, choosing the form by the property's
 * type. Scalars, vectors and similar values are handed to the writer directly; a texture reference
 * becomes an object with its asset path and GUID, any other object reference becomes null, and an
 * enum is written by name. A null property or a type absent from the switch, such as Generic,
 * writes nothing, so a caller that has already written a property name must filter those out
 * first.
 */
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace Zallalin.Engine
{
	internal static class SerializedPropertyUtil
    {
	    public static void WriteSerializedProperty(this JsonTextWriter writer, SerializedProperty property)
	    {
		    if (property == null)
			    return;
		    switch (property.propertyType)
		    {
			    case SerializedPropertyType.Integer:
				    writer.WriteValue(property.intValue);
				    break;
			    case SerializedPropertyType.Float:
				    writer.WriteValue(property.floatValue);
				    break;
			    case SerializedPropertyType.Boolean:
				    writer.WriteValue(property.boolValue);
				    break;
			    case SerializedPropertyType.String:
				    writer.WriteValue(property.stringValue);
				    break;
			    case SerializedPropertyType.Color:
				    writer.WriteValue(property.colorValue);
				    break;
			    case SerializedPropertyType.ObjectReference: {
				    #pragma warning disable
				    var obj = property.objectReferenceValue;
				    #pragma warning restore
				    // Only textures are kept; a missing reference or a non-texture asset falls to
				    // the null branch.
				    if (obj is Texture tex)
				    {
					    var path = AssetDatabase.GetAssetPath(tex);
					    // The GUID stays stable if the asset is moved, whereas the path does not.
					    var guid = AssetDatabase.AssetPathToGUID(path);
					    writer.WriteStartObject();
					    writer.WritePropertyName("path");
					    writer.WriteValue(path);
					    writer.WritePropertyName("guid");
					    writer.WriteValue(guid);
					    writer.WriteEndObject();
				    }
				    else
					    writer.WriteNull();
				    break;
			    }
			    case SerializedPropertyType.LayerMask:
				    // A layer mask is written as its integer bitmask, e.g. layers 0 and 3 give 9.
				    writer.WriteValue(property.intValue);
				    break;
			    case SerializedPropertyType.Enum:
				    // Written as the name, not the index: index 2 of Low, Medium, High writes
				    // "High".
				    writer.WriteValue(property.enumNames[property.enumValueIndex]);
				    break;
			    case SerializedPropertyType.Vector2:
				    writer.WriteValue(property.vector2Value);
				    break;
			    case SerializedPropertyType.Vector3:
				    writer.WriteValue(property.vector3Value);
				    break;
			    case SerializedPropertyType.Vector4:
                    writer.WriteValue(property.vector4Value);
				    break;
			    case SerializedPropertyType.Rect:
				    writer.WriteValue(property.rectValue);
				    break;
			    case SerializedPropertyType.ArraySize:
				    // Writes the element count of the array this size entry belongs to.
				    writer.WriteValue(property.arraySize);
				    break;
			    case SerializedPropertyType.Character:
		    		// A character is written as its numeric code, so 'A' writes 65.
		    		writer.WriteValue(property.intValue);
				    break;
			    case SerializedPropertyType.AnimationCurve:
				    // Only the curve's keyframe array is passed on, not the wrap modes.
				    writer.WriteValue(property.animationCurveValue.keys);
				    break;
			    case SerializedPropertyType.Bounds:
				    writer.WriteValue(property.boundsValue);
				    break;
			    case SerializedPropertyType.Gradient:
				    writer.WriteValue(property.gradientValue);
				    break;
			    case SerializedPropertyType.Quaternion:
				    writer.WriteValue(property.quaternionValue);
				    break;
		    }
	    }
    }
}
