using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
using ZalmeMex.Collections;

namespace ZalmeMex.EthernetDevices.SunSpec.Blocks
{
    /// <summary>
    /// A class for the model blocks
    /// </summary>
    public abstract class Block : ZalmeMex.Collections.CollectionIEntry<IEntry>
    {
        /// <summary>
        /// <see cref="SunSpecTypeInfo"/>
        /// </summary>
        public SunSpecTypeInfo Info;
        
        /// <summary>
        /// Address ranges, relative to the block, that together make up this block; derived blocks
        /// add their own.
        /// </summary>
        public List<SubBlock> SubBlocks;

        /// <summary>
        /// Whether or not blocks have been initialised
        /// </summary>
        public bool Initialised;

        /// <summary>
        /// Store the offset of the block in the Modbus table.
        /// </summary>
        public ushort Offset;

        /// <summary>
        /// <see cref="LinkableCollection"/>
        /// </summary>
        public abstract LinkableCollectionWithSameStartId LinkableCollection { get; }
        
        /// <summary>
        /// This constructor marks the block as initialised; the parameterless one leaves
        /// Initialised false until Init is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Block(SunSpecTypeInfo info, ushort offset)
        {
            SubBlocks = new List<SubBlock>();
            
            Init(info, offset);
        }

		/// <summary>
		/// Returns this so that a block built with the parameterless constructor can be initialised
		/// and used in one expression.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public Block Init(SunSpecTypeInfo info, ushort offset)
        {
            Info = info;
            Offset = offset;
            Initialised = true;

            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Block()
        {
            SubBlocks = new List<SubBlock>();
        }

        /// <summary>
        /// Count the number of fields
        /// </summary>
        public ushort Fields
        {
            // Number of entries in the collection, narrowed to ushort.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (ushort) Count;
            }
        }

        /// <summary>
        /// Count the size (in ushort) of the block
        /// </summary>
        public ushort Size
        {
            // Total register count, summing each entry's own size, so multi-register types count
            // more than once. The ushort sum wraps silently past 65535.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ushort size = 0;

                // Every entry is cast to SsData; an entry of any other IEntry type throws an
                // InvalidCastException here.
                foreach (SsData sd in this)
                {
                    size += sd.Size;
                }

                return size;
            }
        }

        /// <summary>
        /// Display the block sunSpecData into the Console 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisplayInConsole()
        {
            // Info must be set, so this fails on a block that was never initialised.
            Console.WriteLine("***" + Info.Name + "***");
           
            foreach (SsData sd in this)
            {
                Console.WriteLine(sd.Position.ToString("") + " : " + sd.Name + " : " + sd.GetString());
            }

            Console.WriteLine("");
        }

        /// <summary>
        /// Append the block sunSpecData into a html string 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendBlockToHtml(ref StringBuilder html)
        {
            html.Append("<div class='panel panel-default'>");
            // Names are appended without HTML encoding, so they must not contain markup
            // characters.
            html.Append("<div class='panel-heading'>" + Info.Name + " (" + Info.Did +")</div>");

            html.Append("<div class='panel-body'>");

            html.Append("<table class='table table-striped table-condensed table-responsive'>");

            foreach (SsData sd in this)
            {
                html.Append("<tr>");
                html.Append("<td>" + sd.Position.ToString() + "</td>");
                html.Append("<td>" + sd.Name.Str + "</td>");
                html.Append("<td>" + sd.ValueStringWithUnit() + "</td>");
                html.Append("<td>" + sd.TimeMsSinceLastUpdate + "</td>");
                html.Append("</tr>");
            }

            html.Append("</table>");

            html.Append("</div>");

            html.Append("</div>");
        }

        /// <summary>
        /// The sub block
        /// </summary>
        public class SubBlock
        {
            /// <summary>
            /// The sub block start
            /// </summary>
            public ushort Start;

            /// <summary>
            /// The sub block size
            /// </summary>
            public ushort Size;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SubBlock(ushort start, ushort size)
            {
                Start = start;
                Size = size;
            }
        }
    }
}
