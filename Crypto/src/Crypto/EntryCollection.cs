/*
 * Two data holders. EntryCollection stores raw bytes, byte chunks and parallel name and value
 * sequences, and BuildEntries pairs names with values by position into PairItem objects.
 * ConnectionInfo carries an identifier, category, description and start and end times. It has
 * value equality over all five fields, a ToString assembled from StringTable pieces, a copy
 * through Clone and deconstruction into a tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Crypto;

public class EntryCollection
{
	private byte[] bytes;
	private IEnumerable<byte[]> chunks;
	/// <summary>
	/// Names decide the entry count: BuildEntries makes exactly one PairItem per name, in sequence
	/// order.
	/// </summary>
	private IEnumerable<string> names;
	/// <summary>
	/// Values pair with names by index, and values beyond the name count are ignored.
	/// </summary>
	private IEnumerable<string> values;

	[SpecialName]
	public byte[] GetBytes()
	{
		return bytes;
	}

	[SpecialName]
	public void SetBytes(byte[] value)
	{
		bytes = value;
	}

	[SpecialName]
	public IEnumerable<byte[]> GetChunks()
	{
		return chunks;
	}

	[SpecialName]
	public void SetChunks(IEnumerable<byte[]> value)
	{
		chunks = value;
	}

	[SpecialName]
	public IEnumerable<string> GetNames()
	{
		return names;
	}

	[SpecialName]
	public void SetNames(IEnumerable<string> value)
	{
		names = value;
	}

	[SpecialName]
	public IEnumerable<string> GetValues()
	{
		return values;
	}

	[SpecialName]
	public void SetValues(IEnumerable<string> value)
	{
		values = value;
	}

	/// <summary>
	/// Name i gets value i, or null when that value is missing, null or empty. For example, names
	/// [a, b, c] with values [x, ""] give a=x, b=null and c=null. A null names or values sequence
	/// counts as empty, so null names yield an empty array.
	/// </summary>
	public PairItem[] BuildEntries()
	{
		// ToList enumerates each stored sequence once, so the loop can index by position.
		List<string> nameList = (GetNames() ?? Enumerable.Empty<string>()).ToList();
		List<string> valueList = (GetValues() ?? Enumerable.Empty<string>()).ToList();
		PairItem[] entries = new PairItem[nameList.Count];
		for (int i = 0; i < nameList.Count; i++)
		{
			bool hasValue = i < valueList.Count && !string.IsNullOrEmpty(valueList[i]);
			PairItem item = new PairItem();
			item.SetKey(nameList[i]);
			item.SetValue(hasValue ? valueList[i] : null);
			entries[i] = item;
		}
		return entries;
	}
}
/// <summary>
/// Instances are equal when both are ConnectionInfo and all five fields match. The setters change
/// those fields, so changing one alters equality and the hash code.
/// </summary>
public sealed class ConnectionInfo : IEquatable<ConnectionInfo>
{
	private string identifier;

	private string category;

	private string description;

	private DateTimeOffset start;

	private DateTimeOffset end;

	public ConnectionInfo(string identifier, string category, string description, DateTimeOffset start, DateTimeOffset end)
	{
		this.identifier = identifier;
		this.category = category;
		this.description = description;
		this.start = start;
		this.end = end;
	}

	/// <summary>
	/// Included in Equals and GetHashCode; the class is sealed, so this is always ConnectionInfo.
	/// </summary>
	private Type EqualityContract => typeof(ConnectionInfo);

	[SpecialName]
	public string GetIdentifier()
	{
		return identifier;
	}

	[SpecialName]
	public void SetIdentifier(string value)
	{
		identifier = value;
	}

	[SpecialName]
	public string GetCategory()
	{
		return category;
	}

	[SpecialName]
	public void SetCategory(string value)
	{
		category = value;
	}

	[SpecialName]
	public string GetDescription()
	{
		return description;
	}

	[SpecialName]
	public void SetDescription(string value)
	{
		description = value;
	}

	[SpecialName]
	public DateTimeOffset GetStart()
	{
		return start;
	}

	[SpecialName]
	public void SetStart(DateTimeOffset value)
	{
		start = value;
	}

	[SpecialName]
	public DateTimeOffset GetEnd()
	{
		return end;
	}

	[SpecialName]
	public void SetEnd(DateTimeOffset value)
	{
		end = value;
	}

	/// <summary>
	/// Output is two table strings, then the member list, a space and '}'. PrintMembers always
	/// returns true, so the space is always added.
	/// </summary>
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(Localization.StringTable.GetString0());
		builder.Append(Localization.StringTable.GetString1());
		if (PrintMembers(builder))
		{
			builder.Append(' ');
		}
		builder.Append('}');
		return builder.ToString();
	}

	private bool PrintMembers(StringBuilder builder)
	{
		// Throws InsufficientExecutionStackException when the thread is close to running out of
		// stack, instead of overflowing.
		RuntimeHelpers.EnsureSufficientExecutionStack();
		builder.Append(Localization.StringTable.GetString2());
		// Each field follows its own table label; a null string appends nothing, and the dates use
		// DateTimeOffset.ToString with the current culture.
		builder.Append((object)GetIdentifier());
		builder.Append(Localization.StringTable.GetString3());
		builder.Append((object)GetCategory());
		builder.Append(Localization.StringTable.GetString4());
		builder.Append((object)GetDescription());
		builder.Append(Localization.StringTable.GetString5());
		builder.Append(GetStart().ToString());
		builder.Append(Localization.StringTable.GetString6());
		builder.Append(GetEnd().ToString());
		return true;
	}

	public static bool operator !=(ConnectionInfo left, ConnectionInfo right)
	{
		return !(left == right);
	}

	/// <summary>
	/// Same reference, including both null, gives true. A null left with a non-null right gives
	/// false. Otherwise the result comes from Equals.
	/// </summary>
	public static bool operator ==(ConnectionInfo left, ConnectionInfo right)
	{
		if ((object)left == right)
		{
			return true;
		}
		if ((object)left != null)
		{
			return left.Equals(right);
		}
		return false;
	}

	public override int GetHashCode()
	{
		// Folds the contract type's hash and each field's hash in declaration order, multiplying
		// by -1521134295 at each step. Under the default unchecked context the arithmetic wraps.
		return ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(identifier)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(category)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(description)) * -1521134295 + EqualityComparer<DateTimeOffset>.Default.GetHashCode(start)) * -1521134295 + EqualityComparer<DateTimeOffset>.Default.GetHashCode(end);
	}

	public override bool Equals(object obj)
	{
		// Any object that is not a ConnectionInfo becomes null and so compares unequal.
		return Equals(obj as ConnectionInfo);
	}

	public bool Equals(ConnectionInfo other)
	{
		if ((object)this == other)
		{
			return true;
		}
		// Strings compare ordinally. DateTimeOffset equality compares the UTC instant, so the same
		// moment with different offsets counts as equal.
		if ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(identifier, other.identifier) && EqualityComparer<string>.Default.Equals(category, other.category) && EqualityComparer<string>.Default.Equals(description, other.description) && EqualityComparer<DateTimeOffset>.Default.Equals(start, other.start))
		{
			return EqualityComparer<DateTimeOffset>.Default.Equals(end, other.end);
		}
		return false;
	}

	/// <summary>
	/// Shallow copy of all five fields, used by Clone.
	/// </summary>
	private ConnectionInfo(ConnectionInfo original)
	{
		identifier = original.identifier;
		category = original.category;
		description = original.description;
		start = original.start;
		end = original.end;
	}

	public ConnectionInfo Clone()
	{
		return new ConnectionInfo(this);
	}

	/// <summary>
	/// Outputs follow the public constructor's parameter order.
	/// </summary>
	public void Deconstruct(out string identifier, out string category, out string description, out DateTimeOffset start, out DateTimeOffset end)
	{
		identifier = GetIdentifier();
		category = GetCategory();
		description = GetDescription();
		start = GetStart();
		end = GetEnd();
	}
}
