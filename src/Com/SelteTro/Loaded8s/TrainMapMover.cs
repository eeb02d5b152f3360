/*
 * Moves this object in a straight line at a fixed speed, playing its audio source if there is one
 * and running an optional callback on arrival. Ride places and orients the object and starts
 * RideCo, which waits on AquireDriveThroughSemaphore and then steps along transform.up each frame.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Com.SelteTro.Loaded8s {
    public class TrainMapMover : AdvancedBehaviour {

        // 速度
        public float speed = 0.2f;

        // Raycast用メインカメラ
        public Camera raycastCamera;

        // 音
        private AudioSource audio;

        // Use this for initialization
        void Start() {
            // Stays null when there is no AudioSource, and Ride skips playback in that case.
            audio = GetComponent<AudioSource>();
        }

        // Update is called once per frame
        void Update() {

        }

        // 指定位置から指定位置まで移動
        public void Ride(Vector3 from, Vector3 to, Action callback = null) {
            // 指定位置
            transform.position = from;

            // 姿勢制御
            transform.up = (to - from).normalized;

            // 再生
            if (audio != null) {
                audio.Play();
            }

            // 目的位置まで移動
            StartCoroutine(RideCo(to, callback), null);
        }

        /// <summary>
        /// Travel time is distance over speed, measured after the wait: 1 unit at 0.2 takes 5
        /// seconds.
        /// </summary>
        private IEnumerator RideCo(Vector3 destination, Action callback = null) {
            // リソース確保
            yield return new AquireDriveThroughSemaphore();

            // 目的位置に到着するまでの時間を推定
            float time = (destination - transform.position).magnitude / speed;

            // 時間が経過するまで毎フレーム移動
            while (time > 0) {
                // 移動
                transform.position += transform.up * speed * Time.deltaTime;

                // 経過時間
                time -= Time.deltaTime;

                // フレーム終了
                yield return null;
            }

            // コールバック
            if (callback != null) {
                // The position is not snapped to the destination, so the last frame can carry the
                // object slightly past it.
                callback();
            }
        }
    }
}
