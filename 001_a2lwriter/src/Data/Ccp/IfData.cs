/*
 * Builds the CCP interface data from one parsed node by checking each child node's Type string and
 * handing it to the matching element parser. SOURCE and RASTER children collect in lists, while
 * SEED_KEY, TP_BLOB, KP_BLOB and DP_BLOB each fill a single slot that a later occurrence replaces.
 * A block that reports an error is still kept unless the parser singleton's DiscardErrorousBlocks
 * setting is on. After the children, the node's own tokens are scanned for a KP_BLOB keyword, so a
 * KP_BLOB written as tokens overwrites one read from a child node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.Ccp
{
    public class IfDataCcp : IfData
    {
        private const string DPBlobSymbol = "DP_BLOB";

        private KPBlob measurementBlob;

        private Collection<Raster> rasters;

        private Collection<Source> sources;

        private TPBlob deviceBlob;

        private SeedKey seedKey;

        /// <summary>
        /// The collections are created here so Parse can add to them without null checks. Both stay
        /// empty when no SOURCE or RASTER child appears.
        /// </summary>
        internal IfDataCcp()
        {
            this.Init();
        }

        public DPBlob DPBlob { get; internal set; }

        public KPBlob KPBlob
        {
            get { return this.measurementBlob; }
        }

        public Collection<Raster> Rasters
        {
            get { return this.rasters; }
        }

        /// <summary>
        /// Returns a new empty collection on every call when no seed key was kept, so items added
        /// to that result are not stored anywhere.
        /// </summary>
        public Collection<string> SeedKeyNames
        {
            get
            {
                if (this.seedKey != null)
                {
                    return this.seedKey.DllNames;
                }
                else
                {
                    return new Collection<string>();
                }
            }
        }

        public Collection<Source> Sources
        {
            get { return this.sources; }
        }

       public TPBlob TPBlob
        {
            get { return this.deviceBlob; }
        }


        internal override void Parse(A2LNode root)
        {
            foreach (A2LNode nodeElement in root.Elements)
            {
                if (nodeElement.Type == "SOURCE")
                {
                    Source source = new Source();
                    source.Parse(nodeElement);

                    // Every branch below uses the same rule: an error-free block is always kept,
                    // and a block with errors is kept only when discarding is switched off.
                    if (!source.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.sources.Add(source);
                    }
                }
                else
                    if (nodeElement.Type == "RASTER")
                {
                    Raster raster = new Raster();
                    raster.Parse(nodeElement);

                    if (!raster.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.rasters.Add(raster);
                    }
                }
                else
                        if (nodeElement.Type == "SEED_KEY")
                {
                    SeedKey seedKey = new SeedKey();
                    seedKey.Parse(nodeElement);

                    // With several SEED_KEY children, the last one that passes the keep rule wins;
                    // the blob slots below behave the same way.
                    if (!seedKey.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.seedKey = seedKey;
                    }
                }
                else
                            if (nodeElement.Type == "TP_BLOB")
                {
                    TPBlob deviceBlob = new TPBlob();
                    deviceBlob.Parse(nodeElement);

                    if (!deviceBlob.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.deviceBlob = deviceBlob;
                    }
                }
                else
                                if (nodeElement.Type == "KP_BLOB")
                {
                    KPBlob measurementBlob = new KPBlob();
                    measurementBlob.Parse(nodeElement);

                    if (!measurementBlob.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.measurementBlob = measurementBlob;
                    }
                }
                else if (nodeElement.Type == DPBlobSymbol)
                {
                    DPBlob blob = new DPBlob();
                    blob.Parse(nodeElement);

                    if (!blob.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.DPBlob = blob;
                    }
                }
            }

            // Each KP_BLOB keyword found here creates a new KPBlob from the enumerator's current
            // position. If there are two such keywords, the last one kept remains.
            List<Token>.Enumerator tokenEnumerator = root.Token.GetEnumerator();

            while (tokenEnumerator.MoveNext())
            {
                if (tokenEnumerator.Current.Value == "KP_BLOB")
                {
                    KPBlob measurementBlob = new KPBlob();
                    measurementBlob.Parse(tokenEnumerator);

                    if (!measurementBlob.HasError || (!A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        this.measurementBlob = measurementBlob;
                    }
                }
            }

        }

        private void Init()
        {
            this.rasters = new Collection<Raster>();
            this.sources = new Collection<Source>();
        }
    }
}
