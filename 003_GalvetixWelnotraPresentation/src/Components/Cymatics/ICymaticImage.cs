/*
 * Base class shared by both tile variants, built on Animated. It holds the pointer callbacks and
 * the id sent with click events. The virtual state properties are plain stored values here; the
 * subclasses override them to drive visuals.
 */
using UnityEngine;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Presentation.Animation;
using System;

namespace Galvetix.Welnotra.Presentation.Components.Cymatics
{
    public class ICymaticImage : Animated
    {
        public Action? PointerDown { get; set; }
        public Action? PointerUp { get; set; }
        public CymaticId CymaticId { get; set; }

        public virtual bool Selected { get; set; }
        public virtual bool Vibing { get; set; }
        public virtual Color Color { get; set; }
        public virtual bool Visible { get; set; }
        public virtual bool Blank { get; set; }
    }
}
