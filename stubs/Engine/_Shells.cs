// Stand-in for the Unity engine: type shells, each moved to its own file once written.
using System;
