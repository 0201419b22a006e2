// Stand-in for the host program (torneTec.SystemDesk): its entity foundation, plain enough to let the
// LDF import plug-in run. It stores what the plug-in hands it and checks only what the plug-in relies on.
namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using torneTec.SystemDesk.Core;

    /// <summary>
    /// Base of every element of the entity model: knows its owner and the elements it owns.
    /// </summary>
    public abstract class BaseElement
    {
        private readonly List<BaseElement> ownedElements = new List<BaseElement>();

        private BaseElement owner;

        /// <summary>
        /// Initializes a new element without an owner.
        /// </summary>
        protected BaseElement()
        {
        }

        /// <summary>
        /// Initializes a new element that is owned by <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The owning element.</param>
        protected BaseElement(BaseElement owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Gets the owning element.
        /// </summary>
        public BaseElement Owner
        {
            get
            {
                return this.owner;
            }

            internal set
            {
                if (this.owner != null)
                {
                    this.owner.ownedElements.Remove(this);
                }

                this.owner = value;
                if (value != null)
                {
                    value.ownedElements.Add(this);
                }
            }
        }

        /// <summary>
        /// Gets the type label of the element: its type name less "Value".
        /// </summary>
        public string ElementType
        {
            get
            {
                string typeName = this.GetType().Name;
                return typeName.EndsWith("Value") ? typeName.Substring(0, typeName.Length - 5) : typeName;
            }
        }

        /// <summary>
        /// Gets the elements owned by this element.
        /// </summary>
        internal IEnumerable<BaseElement> OwnedElements
        {
            get { return this.ownedElements; }
        }

        /// <summary>
        /// Gets or sets the list the element belongs to (its siblings), null when it is in none.
        /// </summary>
        internal IEnumerable Siblings { get; set; }
    }

    /// <summary>
    /// An element with a name.
    /// </summary>
    public interface INamedEntity
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// A named element; a new one is named after its type.
    /// </summary>
    public abstract class NamedElementBase : BaseElement, INamedEntity
    {
        private static readonly Regex CIdentifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        /// <summary>
        /// Initializes a new element without an owner.
        /// </summary>
        protected NamedElementBase()
        {
            this.Name = this.ElementType;
        }

        /// <summary>
        /// Initializes a new element that is owned by <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The owning element.</param>
        protected NamedElementBase(BaseElement owner)
            : base(owner)
        {
            this.Name = this.ElementType;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Renames the element; fails when the name is no C identifier or a sibling has it.
        /// </summary>
        /// <param name="name">The new name.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetName(string name)
        {
            if (name == null || !CIdentifier.IsMatch(name))
            {
                return ElementCheckResult.Failure("The name '" + name + "' is not a C identifier.");
            }

            if (this.Siblings != null && this.Siblings.OfType<INamedEntity>().Any(sibling => sibling != this && sibling.Name == name))
            {
                return ElementCheckResult.Failure("There is already an object with the name '" + name + "'.");
            }

            this.Name = name;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// The result of a check or of a Try call: success, or a failure with its text and message.
    /// </summary>
    public class ElementCheckResult
    {
        /// <summary>
        /// The successful result.
        /// </summary>
        public static readonly ElementCheckResult Success = new ElementCheckResult(null);

        private ElementCheckResult(string messageText)
        {
            this.MessageText = messageText;
            this.Message = messageText == null ? null : new CheckFailedMessage(messageText);
        }

        /// <summary>
        /// Gets the failure text (null on success).
        /// </summary>
        public string MessageText { get; private set; }

        /// <summary>
        /// Gets the failure message carrying <see cref="MessageText"/> (null on success).
        /// </summary>
        public RawMessage Message { get; private set; }

        /// <summary>
        /// True when the result is a success.
        /// </summary>
        /// <param name="result">The result.</param>
        public static implicit operator bool(ElementCheckResult result)
        {
            return result.MessageText == null;
        }

        /// <summary>
        /// Creates a failed result.
        /// </summary>
        /// <param name="messageText">Why it failed.</param>
        /// <returns>The failed result.</returns>
        internal static ElementCheckResult Failure(string messageText)
        {
            return new ElementCheckResult(messageText);
        }

        /// <summary>
        /// The message of a failed check.
        /// </summary>
        private class CheckFailedMessage : RawMessage
        {
            public CheckFailedMessage(string text)
            {
                this.ModuleName = "EntityFoundation";
                this.AddParameter(text);
            }
        }
    }

    /// <summary>
    /// Element names.
    /// </summary>
    public static class Namespace
    {
        /// <summary>
        /// Makes prefix + name a C identifier that no element owned by <paramref name="context"/> has.
        /// </summary>
        /// <param name="context">The element whose owned elements the name must differ from.</param>
        /// <param name="prefix">The name prefix.</param>
        /// <param name="name">The wanted name.</param>
        /// <returns>The new name.</returns>
        public static string CreateNewDefaultNameCIdentifier(BaseElement context, string prefix, string name)
        {
            StringBuilder identifier = new StringBuilder();
            foreach (char c in prefix + name)
            {
                identifier.Append(c < 128 && (char.IsLetterOrDigit(c) || c == '_') ? c : '_');
            }

            if (identifier.Length == 0 || char.IsDigit(identifier[0]))
            {
                identifier.Insert(0, '_');
            }

            string baseName = identifier.ToString();
            string newName = baseName;
            for (int number = 1; context.OwnedElements.OfType<INamedEntity>().Any(element => element.Name == newName); number++)
            {
                newName = baseName + number;
            }

            return newName;
        }
    }
}

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;

    /// <summary>
    /// An ordered list of the elements an element owns.
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    public interface IEntityList<T> : IEnumerable<T>
    {
        /// <summary>
        /// Gets the number of elements.
        /// </summary>
        int Count { get; }
    }

    /// <summary>
    /// An ordered list of references to elements owned elsewhere.
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    public interface IReferenceList<T> : IEnumerable<T>
    {
        /// <summary>
        /// Gets the reference to <paramref name="target"/>, or null when there is none.
        /// </summary>
        /// <param name="target">The referenced element.</param>
        /// <returns>The reference or null.</returns>
        object GetReferenceForTarget(T target);
    }

    /// <summary>
    /// The list behind <see cref="IEntityList{T}"/> and <see cref="IReferenceList{T}"/>.
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    internal class EntityList<T> : IEntityList<T>, IReferenceList<T>
        where T : BaseElement
    {
        private readonly List<T> items = new List<T>();

        private readonly BaseElement owner;

        /// <summary>
        /// Initializes a list of the elements of <paramref name="owner"/>; null makes a reference list.
        /// </summary>
        /// <param name="owner">The owner of the listed elements, or null.</param>
        public EntityList(BaseElement owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        /// <summary>
        /// Adds an element; an owned element gets its owner and siblings.
        /// </summary>
        /// <param name="item">The element.</param>
        /// <returns>The element.</returns>
        public T Add(T item)
        {
            if (this.owner != null)
            {
                item.Owner = this.owner;
                item.Siblings = this;
            }

            this.items.Add(item);
            return item;
        }

        /// <summary>
        /// Removes an element.
        /// </summary>
        /// <param name="item">The element.</param>
        public void Remove(T item)
        {
            if (this.items.Remove(item) && this.owner != null)
            {
                item.Owner = null;
                item.Siblings = null;
            }
        }

        /// <summary>
        /// Moves an element of another list of this type here, replacing a same-named element.
        /// </summary>
        /// <param name="item">The element.</param>
        public void Replace(T item)
        {
            string name = ((INamedEntity)item).Name;
            T existing = this.items.FirstOrDefault(element => ((INamedEntity)element).Name == name);
            if (existing != null)
            {
                this.Remove(existing);
            }

            EntityList<T> oldList = item.Siblings as EntityList<T>;
            if (oldList != null)
            {
                oldList.Remove(item);
            }

            this.Add(item);
        }

        public object GetReferenceForTarget(T target)
        {
            return this.items.Contains(target) ? target : null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}

namespace torneTec.SystemDesk.Entities.Projects
{
    /// <summary>
    /// A project folder.
    /// </summary>
    public class Folder
    {
    }
}
