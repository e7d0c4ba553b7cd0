<updatelevels>
  <updatelevel name="2117-01-fix">
    <level name="daylevel_21170104_0.xml"/>
  </updatelevel>
</updatelevels>
