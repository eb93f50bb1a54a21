// Stands in for Aspose.Words (a paid library, not to be used): the mail merge of 011's Word exports,
// done on the Open XML SDK over Word documents (.docx content, whatever the file's extension).
// A template holds merge fields as simple fields (MERGEFIELD Name). A region is what lies between
// the paragraphs or table rows that hold MERGEFIELD TableStart:Table and TableEnd:Table; it is
// repeated once per row of that table, and the regions inside it take the rows related to that
// row (DataSet.Relations). MERGEFIELD Image:Name is an image field, handed to the callback.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Aspose.Words.Reporting;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Document
    {
        private readonly MemoryStream stream = new MemoryStream();

        internal readonly WordprocessingDocument Word;

        public Document(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            stream.Write(data, 0, data.Length);
            Word = WordprocessingDocument.Open(stream, true);
            MailMerge = new MailMerge(this);
        }

        public MailMerge MailMerge { get; }

        internal W.Body Body => Word.MainDocumentPart.Document.Body;

        public void Save(string fileName)
        {
            Word.Save();
            using (var clone = (WordprocessingDocument)Word.Clone(fileName, true))
            {
            }
        }
    }

    /// <summary>Moves to merge fields of a document; it writes nothing itself.</summary>
    public class DocumentBuilder
    {
        private readonly Document document;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        /// <summary>True when the document still holds the field.</summary>
        public bool MoveToMergeField(string fieldName)
        {
            return MailMerge.Fields(document.Body).Any(f => MailMerge.NameOf(f) == fieldName);
        }
    }

    public class MailMerge
    {
        private readonly Document document;

        internal MailMerge(Document document)
        {
            this.document = document;
        }

        public IFieldMergingCallback FieldMergingCallback { get; set; }

        /// <summary>Fills the fields outside regions with the values of the same position.</summary>
        public void Execute(string[] fieldNames, object[] values)
        {
            var map = new Dictionary<string, object>();
            for (int i = 0; i < fieldNames.Length; i++)
                map[fieldNames[i]] = values[i];
            Fill(document.Body, name => map.TryGetValue(name, out object value) ? Tuple.Create(value) : null);
        }

        public void ExecuteWithRegions(DataTable table)
        {
            Region(document.Body, table, table.Rows.Cast<DataRow>());
        }

        /// <summary>Fills the region of each table that is no other table's child.</summary>
        public void ExecuteWithRegions(DataSet dataSet)
        {
            foreach (DataTable table in dataSet.Tables)
                if (table.ParentRelations.Count == 0)
                    Region(document.Body, table, table.Rows.Cast<DataRow>());
        }

        /// <summary>Removes the fields that are left.</summary>
        public void DeleteFields()
        {
            foreach (W.SimpleField field in Fields(document.Body).ToList())
                field.Remove();
        }

        internal static IEnumerable<W.SimpleField> Fields(OpenXmlElement root)
        {
            return root.Descendants<W.SimpleField>().Where(f => NameOf(f) != null);
        }

        internal static string NameOf(W.SimpleField field)
        {
            string[] parts = (field.Instruction?.Value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 1 && parts[0] == "MERGEFIELD" ? parts[1] : null;
        }

        /// <summary>The block (paragraph, or table row) that holds a field, as a child of container.</summary>
        private static OpenXmlElement BlockOf(OpenXmlElement container, W.SimpleField field)
        {
            OpenXmlElement block = field;
            while (block.Parent != null && block.Parent != container && !(block is W.TableRow && block.Parent.Parent == container))
                block = block.Parent;
            return block;
        }

        private void Region(OpenXmlElement container, DataTable table, IEnumerable<DataRow> rows)
        {
            W.SimpleField start = Fields(container).FirstOrDefault(f => NameOf(f) == "TableStart:" + table.TableName);
            W.SimpleField end = Fields(container).FirstOrDefault(f => NameOf(f) == "TableEnd:" + table.TableName);
            if (start == null || end == null)
                return;
            OpenXmlElement first = BlockOf(container, start), last = BlockOf(container, end);
            var blocks = new List<OpenXmlElement> { first };
            for (OpenXmlElement e = first; e != last && e.NextSibling() != null; )
            {
                e = e.NextSibling();
                blocks.Add(e);
            }
            start.Remove();
            end.Remove();
            OpenXmlElement anchor = last;
            foreach (DataRow row in rows)
            {
                var holder = new W.Body(blocks.Select(b => b.CloneNode(true)));
                foreach (DataRelation relation in table.ChildRelations)
                    Region(holder, relation.ChildTable, row.GetChildRows(relation));
                Fill(holder, name => row.Table.Columns.Contains(name) ? Tuple.Create(row[name] == DBNull.Value ? null : row[name]) : null);
                foreach (OpenXmlElement filled in holder.ChildElements.ToList())
                {
                    filled.Remove();
                    anchor.InsertAfterSelf(filled);
                    anchor = filled;
                }
            }
            foreach (OpenXmlElement block in blocks)
                block.Remove();
        }

        /// <summary>Replaces each field that value gives a value for by the value's text.</summary>
        private void Fill(OpenXmlElement root, Func<string, Tuple<object>> value)
        {
            foreach (W.SimpleField field in Fields(root).ToList())
            {
                string name = NameOf(field);
                bool image = name.StartsWith("Image:");
                string column = image ? name.Substring(6) : name;
                Tuple<object> found = value(column);
                if (found == null)
                    continue;
                if (image)
                {
                    FieldMergingCallback?.ImageFieldMerging(new ImageFieldMergingArgs(document, name, column, found.Item1));
                    field.Remove();
                    continue;
                }
                FieldMergingCallback?.FieldMerging(new FieldMergingArgs(document, name, column, found.Item1));
                field.InsertAfterSelf(new W.Run(new W.Text(Convert.ToString(found.Item1) ?? "") { Space = SpaceProcessingModeValues.Preserve }));
                field.Remove();
            }
        }
    }
}

namespace Aspose.Words.Reporting
{
    public interface IFieldMergingCallback
    {
        void FieldMerging(FieldMergingArgs args);

        void ImageFieldMerging(ImageFieldMergingArgs args);
    }

    public class FieldMergingArgs
    {
        internal FieldMergingArgs(Document document, string fieldName, string documentFieldName, object fieldValue)
        {
            Document = document;
            FieldName = fieldName;
            DocumentFieldName = documentFieldName;
            FieldValue = fieldValue;
        }

        public Document Document { get; }

        /// <summary>The field's name in the template ("Image:Url").</summary>
        public string FieldName { get; }

        /// <summary>The name of the data it takes ("Url").</summary>
        public string DocumentFieldName { get; }

        public object FieldValue { get; }
    }

    public class ImageFieldMergingArgs : FieldMergingArgs
    {
        internal ImageFieldMergingArgs(Document document, string fieldName, string documentFieldName, object fieldValue)
            : base(document, fieldName, documentFieldName, fieldValue)
        {
        }
    }
}
