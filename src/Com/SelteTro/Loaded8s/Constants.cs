using UnityEngine;

namespace Com.SelteTro.Loaded8s {
}
