/*
 * Holds a load's voltage and current as plain settable values. The voltage's source is an
 * expression that defaults to reading data12. One helper registers a recorded "Load Voltage" data
 * element that reads LoadVoltage. Another registers a config element whose getter shows the
 * expression text and whose setter replaces the expression through the parent equipment.
 */
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;

namespace ZalmeMex.EquipmentProxy
{
    public class Load
    {
        ElementData loadVoltageElement;
        ExpressionEval loadVoltageExpression;

        float _loadVoltage;
        float _loadCurrent;

        public float LoadVoltage { get { return _loadVoltage; } set { _loadVoltage = value; } }
        public float LoadCurrent { get { return _loadCurrent; } set { _loadCurrent = value; } }

        public Load(CompasGlobals compasMonitoringGlobals,Equipment parentEquipment)
        {
            // Default source expression; the config element's setter can later swap it out.
            loadVoltageExpression = new ExpressionEval("@(data12)", compasMonitoringGlobals);
        }

        private void InitDataElements(Equipment parentEquipment)
        {
            // The display getter formats to two decimals using the shared number format; the value
            // getter returns the raw float.
            loadVoltageElement = new ElementData(
             parentEquipment, 11, "Load Voltage", "General", "", SomeEnum.Unit.Volt,
             () => { return LoadVoltage.ToString("F2", ZalmeMex.Monitoring.CompasStaticVars.TheNumberFormat); },
             () => { return LoadVoltage; },
             true,
             "The converter load voltage in volts.");
            loadVoltageElement.TheElementDataRecord.ReInitLength(120, 1440, 48, 366);
        }

        private void InitConfigElements(Equipment parentEquipment)
        {
 
            ElementConfig elementConfig1 = new ElementConfig(
                          parentEquipment, 151, "Load Voltage Source", "Load Voltage Source", "", SomeEnum.Unit.None,
                          () =>
                          {
                              return
                              loadVoltageExpression.Expression;
                          },
                          (value) =>
                          {
                              // The field is passed by ref, so the called method can replace the
                              // expression object that later reads use.
                              return parentEquipment.PrepareExpressionEval(ref loadVoltageExpression, value);
                          }, "The voltage source for the load voltage", "()");
        }

        public void UpdateLiveData()
        {

        }
    }
}
