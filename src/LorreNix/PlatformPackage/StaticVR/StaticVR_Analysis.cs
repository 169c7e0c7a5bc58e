using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    [System.Serializable]
    public class StaticVR_Analysis
    {

        public Vector2 averagePosition = Vector2.zero;
        public float movementLength = 0;


        public Vector2 movementAmplitude = Vector2.zero;
        public Vector2 movementFrequency = Vector2.zero;


        private int _nbValue = 0;
        private Vector2 _movementMin = Vector2.zero;
        private Vector2 _movementMax = Vector2.zero;

        private List<Vector2> _positionsList = new List<Vector2>();
        private List<Vector2> _positionsListSmoothed = new List<Vector2>();

        // On X axis
        private List<float> frequencyListX = new List<float>();
        private DateTime _lastInversionReceptionTimeX;
        
        // On Y axis
        private List<float> frequencyListY = new List<float>();
        private DateTime _lastInversionReceptionTimeY;

        public void Reset()
        {
            // N
            _nbValue = 0;
            movementLength = 0; 

            averagePosition = Vector2.zero;          // Position moyenne

            movementAmplitude = Vector2.zero;        // Amplitude max et min
            movementFrequency = Vector2.zero;        // Nb de fois où un changement de direction à lieu

            _movementMin = Vector2.zero;
            _movementMax = Vector2.zero;

            _positionsList = new List<Vector2>();       // Liste des positions
            _positionsListSmoothed = new List<Vector2>();

            // On X axis
            frequencyListX.Clear();
            _lastInversionReceptionTimeX = DateTime.Now;
            // On Y axis
            frequencyListY.Clear();
            _lastInversionReceptionTimeY = DateTime.Now;
        }

        public void AddNewPosition( Vector2 position )
        {
            _nbValue++;
            averagePosition = ((averagePosition * (_nbValue-1)) + position)/_nbValue;
            if (_nbValue == 1) _movementMin = _movementMax = position;
            
            _movementMin.x = Mathf.Min(_movementMin.x, position.x);
            _movementMin.y = Mathf.Min(_movementMin.y, position.y);
            _movementMax.x = Mathf.Max(_movementMax.x, position.x);
            _movementMax.y = Mathf.Max(_movementMax.y, position.y);

            movementAmplitude = _movementMax - _movementMin;

            _positionsList.Add(position);
            _positionsListSmoothed.Add(GeometricAverage(_positionsList, 50));

            if ( _positionsListSmoothed.Count() > 1 ) {
                Vector2 diffPos = _positionsListSmoothed.Last() - _positionsListSmoothed[_positionsListSmoothed.Count()-2];
                movementLength += diffPos.magnitude;

                // Gérer la fréquence :
                // Si le signe des axes est différent de celui du dernier, alors il y a eu changement de direction
                if ( _positionsListSmoothed.Count() > 2 ) {
                    Vector2 diffPrevPos = _positionsListSmoothed[_positionsListSmoothed.Count()-2] - _positionsListSmoothed[_positionsListSmoothed.Count()-3];

                    float time;

                    // On X axis
                    DateTime current = DateTime.Now;
                    time = (float)(current - _lastInversionReceptionTimeX).TotalSeconds;
                    if ( diffPrevPos.x * diffPos.x < 0 ) {
                        frequencyListX.Add(1F / time); // On ajoute à la liste la fréquence des derniers changements de direction

                        // On met à jour le temps de la dernière inversion
                        _lastInversionReceptionTimeX = current;
                    }
                    
                    // On Y axis
                    time = (float)(current - _lastInversionReceptionTimeY).TotalSeconds;
                    if ( diffPrevPos.y * diffPos.y < 0 ) {
                        frequencyListY.Add(1F / time); // On ajoute à la liste la fréquence des derniers changements de direction

                        // On met à jour le temps de la dernière inversion
                        _lastInversionReceptionTimeY = current;
                    }
                }
            }

            movementFrequency.x = Average(frequencyListX);
            movementFrequency.y = Average(frequencyListY);
        }

        public void AddNewNormalizedPosition ( Vector2 position )
        {
            AddNewPosition( position * 2 - Vector2.one );
        }

        private T Average<T>(List<T> list)
        {
            if ( list == null || list.Count == 0 ) {
                return default(T);
            }
            if ( list.Count == 1 ) {
                return list[0];
            }

            dynamic sum = list[0];
            for ( int i=1; i < list.Count; i++ ) {
                sum += list[i];
            }
            return sum / list.Count;
        }


        private T GeometricAverage<T>( List<T> list, int maxCount )
        {
            int maxE = Mathf.Min(maxCount, list.Count);
            if ( list == null || maxE == 0 ) {
                return default(T);
            }
            if ( maxE == 1 ) {
                return list[0];
            }

            dynamic sum = Mult(list[list.Count - 1], maxE);
            float divider = maxE;
            for ( int i=1; i < maxE; i++ ) {
                sum += Mult(list[list.Count - 1 - i], maxE - i);
                divider += maxE - i;
            }
            return sum / divider;
        }

        private T Mult<T>(T a, int v) {
            if ( v <= 0 ) return a;
            return (T)((dynamic)a * v);
        }
    }
}
