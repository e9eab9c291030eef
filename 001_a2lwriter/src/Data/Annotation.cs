/*
 * Parses an annotation node into label, origin and text. Label and origin come as keyword-value
 * token pairs, and the text comes from one child node.
 */
namespace DE.Velmerix.Parser.A2L.Data
{
    public class Annotation : AbstractElement
    {
        private const string Label = "ANNOTATION_LABEL";
        private const string Origin = "ANNOTATION_ORIGIN";
        private string annotationLabel;
        private string annotationOrigin;
        private string annotationText;

        internal Annotation()
        {
            this.Init();
        }

        public string AnnotationLabel
        {
            get { return this.annotationLabel; }
        }

        public string AnnotationOrigin
        {
            get { return this.annotationOrigin; }
        }

        public string AnnotationText
        {
            get { return this.annotationText; }
        }

        internal void Parse(A2LNode annotation)
        {
            // Tokens must come in keyword-value pairs, so an odd count flags an error and reports
            // the last token. It leaves every field unset except the empty text.
            if (annotation.Token.Count % 2 != 0)
            {
                // Error
                this.HasError = true;
                A2LParser.Instance.ReportErrorTag(annotation, annotation.Token[annotation.Token.Count - 1]);
            }
            else
            {
                for (int i = 0; i < annotation.Token.Count; i++)
                {
                    if (annotation.Token[i].Value == Annotation.Label)
                    {
                        this.annotationLabel = annotation.Token[i + 1].Value;
                        // Skips the value token just consumed so it is not tested as a keyword.
                        i++;
                    }
                    else if (annotation.Token[i].Value == Annotation.Origin)
                    {
                        this.annotationOrigin = annotation.Token[i + 1].Value;
                        i++;
                    }
                }

                // Text is read only when the single child is ANNOTATION_TEXT. Its tokens are
                // joined without separators, so "a" and "b" give "ab".
                if (annotation.Elements.Count == 1 && annotation.Elements[0].Type == "ANNOTATION_TEXT")
                {
                    foreach (var t in annotation.Elements[0].Token)
                    {
                        this.annotationText += t.Value;
                    }
                }
            }
        }

        private void Init()
        {
            // Starting from an empty string lets the text be built by appending.
            this.annotationText = string.Empty;
        }
    }
}
